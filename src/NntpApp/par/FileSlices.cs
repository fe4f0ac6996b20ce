/*
 * Per-slice MD5 and CRC checksums for one file, keyed by FileID.
 */
namespace NntpApp.par {
public class FileSlices {
  public MD5Hash FileID;
  public MD5Hash[] SliceMD5;
  public uint[] SliceCRC;
}
}
