/*
 * Holds a local path with CheckedData and CheckedPar flags, which start false, and Hash16k, which
 * starts null.
 */
namespace NntpApp.par {
  public class LocalFile {
    public string Path;
    public bool CheckedData;
    public bool CheckedPar;
    public MD5Hash Hash16k;

    public LocalFile(string path) {
      CheckedData = false;
      CheckedPar = false;
      Hash16k = null;
      Path = path;
    }

  }
}
