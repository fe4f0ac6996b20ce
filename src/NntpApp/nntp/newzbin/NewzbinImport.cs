using System;
using System.IO;
using System.Net;
using NntpApp.util;

namespace NntpApp.nntp.newzbin {
	/// <summary>
	/// Imports an NZB file given as a web link (dropped on the main window or opened as a link):
	/// the file is fetched into the temporary folder, then loaded and queued like a local one.
	/// </summary>
	public static class NewzbinImport {
		/// <summary>An http or https link whose path ends in ".nzb".</summary>
		public static bool IsNewzbinURL(string link) {
			if (link == null) return false;
			Uri uri;
			if (!Uri.TryCreate(link.Trim(), UriKind.Absolute, out uri)) return false;
			if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps) return false;
			return uri.AbsolutePath.EndsWith(NewzbinFile.NzbExtension, StringComparison.OrdinalIgnoreCase);
		}

		public static void ImportNewzbin(string link) {
			ThreadUtil.StartThread("ImportNewzbin", delegate() {
				try {
					Uri uri = new Uri(link.Trim());
					string name = FileNameUtil.GetFilenameWithoutFolder(Uri.UnescapeDataString(uri.AbsolutePath));
					string path = Path.Combine(Path.GetTempPath(), name);
					using (WebClient client = new WebClient()) {
						client.DownloadFile(uri, path);
					}
					NewzbinFile file = new NewzbinFile();
					file.Load(path);
					NewzbinUtil.ImportNewzbinFiles(file.Files, path);
				} catch (Exception ex) {
					AppEvents.Error(ex);
				}
			});
		}
	}
}
