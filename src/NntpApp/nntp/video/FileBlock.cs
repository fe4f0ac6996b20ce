/*
 * Describes a byte range (offset and length) inside a named file, and builds the list of such
 * ranges for a path. A missing path gives an empty list, and a file with a RAR header is passed to
 * RarExtracter. Any other file becomes one block covering the whole file.
 */
namespace NntpApp.nntp.video
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    public class FileBlock
    {
        public string Filename;
        public static List<FileBlock> ExtractBlocks(string file)
        {
            FileBlock item;
            try
            {
                if (!File.Exists(file))
                {
                    return new List<FileBlock>();
                }
                // If the header check throws, the error is swallowed and the file is treated as a
                // plain single block.
                if (rar.UnRarUtil.FileHasRarHeader(file))
                {
                    return RarExtracter.ExtractBlocks(file);
                }
            }
            catch (Exception)
            {
            }
            item = new FileBlock();
            try
            {

                item.Filename = rar.JoinFileUtil.GetBaseName(file, false);
                item.Offset = (long)0;
                item.Length = new System.IO.FileInfo(file).Length;
                List<FileBlock> blocks = new List<FileBlock>();
                // A zero-length file gives an empty list rather than a zero-sized block.
                if(item.Length>0)blocks.Add(item);

                return blocks;
            }
            catch (Exception)
            {
            }
            // Reached when reading the base name or the file size throws.
            return new List<FileBlock>();
        }
        public long Length;
        public long Offset;
        public byte[] Data;

        public FileBlock()
        {
            return;
        }
    }
}
