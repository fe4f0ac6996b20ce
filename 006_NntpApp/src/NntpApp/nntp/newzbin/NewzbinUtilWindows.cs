/*
 * Loads an NZB file and imports its files on a background thread, keeping the busy indicator on
 * meanwhile and showing any failure in a message box.
 */
using System;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.nntp.newzbin;
using NntpApp.util;
using NntpApp.forms;

namespace NntpApp.nntp.newzbin
{
  /// Methods for Newzbin.
  public static class NewzbinUtilWindows
  {
    private static XResource res = new XResource("nntp.newzbin.NewzbinUtilWindows");

    /// Import Newzbin NZB file and add articles to the database.
    public static void ImportNewzbinFile(string path)
    {
      // Returns at once; the load and import run on the new thread.
      ThreadUtil.StartThread("ImportNewzbinFile", delegate()
      {
        try
        {
          WinUtil.SetBusy(true);

          // The inner finally clears the busy state even when loading or importing throws, before
          // the outer catch reports the error.
          try
          {
            NewzbinFile nzbFile = new NewzbinFile();
            nzbFile.Load(path);
            NewzbinUtil.ImportNewzbinFiles(nzbFile.Files, path);
          }
          finally
          {
            WinUtil.SetBusy(false);
          }
        }
        catch (Exception ex)
        {
          ThreadUtilWindows.RunInMainThreadWait(delegate()
            {
              // The localized text is followed by the exception message on a new line.
              MessageBox.Show(ZalraDor.Instance, res.GetString("error.nzb.import") + "\r\n" + ex.Message);
            }
          );
        }
      });
    }
  }
}
