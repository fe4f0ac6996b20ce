/*
 * Describes one file in a recovery set and records which local files, and which offsets in them,
 * were found holding its slices. The file owns a contiguous range of global slice numbers that
 * begins at SliceStartNumber. AddFoundFile and AddFoundSlice record matches and skip entries
 * already present, comparing file names case-insensitively. RemoveFile and RenameFile keep the
 * file list and the slice map consistent with each other. The nested comparers order descriptions
 * by name, by size or by status.
 */
using System.Collections.Generic;
using NntpApp.util;

namespace NntpApp.par {
public class FileDescription {
  public MD5Hash FileID;
  public string FileName;
  public string FileNameOriginal;
  public MD5Hash FileHash;
  public MD5Hash FileHash16K;
  public long FileLength;
  public string FilePath;
  public bool IsRecoverable;
  public int SliceStartNumber;
  public int NumSlices;
  public List<string> FoundFiles;
  public Map<int, List<Slice>> FoundSlices;
  public int NumFoundSlices;
  public FileStatus Status;

  public FileDescription() {
    FoundFiles = new List<string>();
    FoundSlices = new Map<int, List<Slice>>();
    NumFoundSlices = 0;
    Status = FileStatus.Unknown;
  }

    /// <summary>
    /// The range is half-open: with SliceStartNumber 10 and NumSlices 4, slices 10 through 13 match
    /// and 14 does not.
    /// </summary>
    public bool ContainsSliceNum(int sliceNum)
    {
        return (sliceNum >= SliceStartNumber && sliceNum < (SliceStartNumber + NumSlices));
    }

    public void AddFoundFile(string file)
    {
        foreach (string found in FoundFiles) {
            if (string.Compare(found, file, true) == 0) return;
        }
        FoundFiles.Add(file);
    }

    /// <summary>
    /// One slice number can hold several locations, but a given file and offset pair is stored only
    /// once.
    /// </summary>
    public void AddFoundSlice(int sliceNum, string file, long offset, long fileLength)
    {
        // A null result is treated as no entry yet, so a new list is created and stored before it
        // is used.
        List<Slice> list = FoundSlices[sliceNum];
        if (list == null) FoundSlices[sliceNum] = list = new List<Slice>();

        foreach (Slice slice in list) {
            if ((slice.FileOffset == offset) && (string.Compare(slice.File, file, true) == 0)) return;
        }

        Slice slice2 = new Slice();
        slice2.File = file;
        slice2.FileOffset = offset;
        slice2.SliceNum = sliceNum;
        slice2.FileLength = fileLength;
        list.Add(slice2);
    }

    /// <summary>
    /// Returns true if the file was listed or backed any slice, and drops slice numbers that have
    /// no locations left.
    /// </summary>
    public bool RemoveFile(string file)
    {
        bool modified = false;

        foreach (string found in FoundFiles) {
            if (string.Compare(found, file, true) == 0) {
                FoundFiles.Remove(found);
                modified = true;
                break;
            }
        }

        if (FoundSlices.Count > 0) {
            // The keys are copied first because entries may be removed from FoundSlices inside
            // this loop.
            List<int> list = new List<int>(FoundSlices.Keys);
            foreach (int sliceNum in list) {
                List<Slice> slices = FoundSlices[sliceNum];
                // The loop runs over a copy because matching slices are removed from the live
                // list.
                List<Slice> list3 = new List<Slice>(slices);
                foreach (Slice slice in list3) {
                    if (string.Compare(slice.File, file, true) == 0) {
                        slices.Remove(slice);
                        modified = true;
                    }
                }
                if (slices.Count == 0) {
                    FoundSlices.Remove(sliceNum);
                }
            }
        }
        return modified;
    }


    /// <summary>
    /// Only the first matching name in FoundFiles is replaced, but every slice location that points
    /// at srcFile is retargeted.
    /// </summary>
    public void RenameFile(string srcFile, string dstFile)
    {
        foreach (string found in FoundFiles) {
            if (string.Compare(found, srcFile, true) == 0) {
                FoundFiles[FoundFiles.IndexOf(found)] = dstFile;
                break;
            }
        }
        foreach (int sliceNum in FoundSlices.Keys) {
            List<Slice> slices = FoundSlices[sliceNum];
            List<Slice> list3 = new List<Slice>(slices);
            foreach (Slice slice in list3) {
                if (string.Compare(slice.File, srcFile, true) == 0) {
                    slice.File = dstFile;
                }
            }
        }
    }

  /// <summary>
  /// Marks one place where a slice was found: the file, the byte offset within it, and that file's
  /// length.
  /// </summary>
  public class Slice {
    public int SliceNum;
    public string File;
    public long FileOffset;
    public long FileLength;
  }

  public class SortFilename : DelegateComparer<FileDescription> {
    public override System.IComparable Get(FileDescription desc) {
      return desc.FileName;
    }
  }

  public class SortFilesize : DelegateComparer<FileDescription> {
    public override System.IComparable Get(FileDescription desc) {
      return desc.FileLength;
    }
    /// <summary>
    /// The file name is supplied as a second key next to the length.
    /// </summary>
    public override System.IComparable Get2(FileDescription desc) {
      return desc.FileName;
    }
  }

  public class SortStatus : DelegateComparer<FileDescription> {
    public override System.IComparable Get(FileDescription desc) {
      return (int)desc.Status;
    }
    public override System.IComparable Get2(FileDescription desc) {
      return desc.FileName;
    }
  }
}
}
