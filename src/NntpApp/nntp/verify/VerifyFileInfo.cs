/*
 * Holds one file's verification result: a status (Unchecked when new), filename and comment, plus
 * optional size, MD5, 16k MD5 and CRC values. Each optional value has a paired Is flag, which
 * starts false and marks whether that value was filled in. The nested comparer orders results by
 * filename.
 */
using System;

namespace NntpApp.nntp.verify
{
    /// <summary>
    /// Represents a verification result with filesize, md5 hash, and crc32.
    /// </summary>
    public class VerifyFileInfo
    {
        public VerifyStatus Status;
        public string Filename;
        public string Comment;

        // optional properties

        public bool IsSize;
        public long Size;

        public bool IsMD5;
        public byte[] MD5;

        public bool IsMD5_16k;
        public byte[] MD5_16k;		

        public bool IsCRC;
        public Int32 CRC;

        public VerifyFileInfo()
        {
            Status = VerifyStatus.Unchecked;

            IsSize = false;

            IsMD5 = false;

            IsMD5_16k = false;

            IsCRC = false;
        }

        public class SortFilename : util.DelegateComparer<VerifyFileInfo>
        {
            /// <summary>
            /// Returns Filename as the key that the DelegateComparer base compares; a null Filename
            /// is returned as null.
            /// </summary>
            public override IComparable Get(VerifyFileInfo  inf) { return inf.Filename; }
        }
    }
}
