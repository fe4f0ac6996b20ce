using System.Windows.Forms;
using NntpApp.util;

namespace NntpApp.forms
{
	/// <summary>
	/// Tells the user that no program on this computer opens files of a type, so a downloaded file
	/// of that type stays in the download folder unopened.
	/// </summary>
	public static class FiletypeInfo
	{
		private static readonly XResource res = new XResource("FiletypeInfo");

		public static void ShowFileTypeInfo(string extension)
		{
			string text = res.GetStringFormat("text", (extension ?? string.Empty).TrimStart('.').ToUpper());
			MessageBox.Show(WinUtil.MainWindow == null ? null : WinUtil.MainWindow.GetControl(), text, res.Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
	}
}
