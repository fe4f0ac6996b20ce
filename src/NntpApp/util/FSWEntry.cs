/*
 * Records a file-system entry together with a last-write time, so that time can later be compared
 * with the entry's current one. FSWDirectory adds an untyped Hashtable of child entries.
 */
using System;
using System.Collections;
using System.IO;

namespace NntpApp.util
{
// FSWEntry
//------------------------------------------------------------------------------
    public class FSWEntry
    {
        public FileSystemInfo fsi;
        public DateTime lastWriteTime;

        /// <summary>
        /// Reads LastWriteTime at construction, so info must not be null.
        /// </summary>
        public FSWEntry(FileSystemInfo info) : this(info, info.LastWriteTime) {}

        public FSWEntry(FileSystemInfo info, DateTime lastWriteTime)
        {
            this.fsi = info;
            this.lastWriteTime = lastWriteTime;
        }
    }

//------------------------------------------------------------------------------
    public class FSWDirectory : FSWEntry
    {
		/// <summary>
		/// Keys and values are not typed here.
		/// </summary>
		public Hashtable entries = new Hashtable();

        public FSWDirectory(FileSystemInfo info) : base(info) { }
    }

// END OF FILE //
}
