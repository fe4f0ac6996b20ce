using System;
using System.Collections.Generic;
using NntpApp.nntp.server;
using NntpApp.util;

namespace NntpApp.nntp.upload
{
	/// <summary>
	/// Upload links and the upload actions that run on a worker thread against the service.
	/// </summary>
	public static class UploadUtil
	{
		/// <summary>
		/// Called once for each upload an action was run on, on the worker thread.
		/// </summary>
		public delegate void ActionFinishedDlg(Upload upload, bool success);

		/// <summary>
		/// The uploads listed, whether the service is uploading one and which.
		/// </summary>
		public delegate void QueryFinishedDlg(List<Upload> uploads, bool busy, int runningUploadId);

		#region Links
		public static bool IsValidUploadLink(string link)
		{
			return IsValidUploadLink(link, true);
		}

		/// <summary>
		/// Whether the text is an http or https address; with needFile it must also name a file
		/// on the host (a path after the host name).
		/// </summary>
		public static bool IsValidUploadLink(string link, bool needFile)
		{
			if (StringUtil.IsEmpty(link)) {
				return false;
			}
			Uri uri;
			if (!Uri.TryCreate(link.Trim(), UriKind.Absolute, out uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)) {
				return false;
			}
			return !needFile || uri.AbsolutePath.Trim('/').Length > 0;
		}

		/// <summary>
		/// Whether the link is on the host of one of the websites (or a subdomain of it); false
		/// while no list of websites is loaded.
		/// </summary>
		public static bool DoesLinkMatchWebsites(string link, List<UploadWebsite> websites)
		{
			Uri uri;
			if (websites == null || !Uri.TryCreate(link == null ? "" : link.Trim(), UriKind.Absolute, out uri)) {
				return false;
			}
			string host = uri.Host.ToLowerInvariant();
			foreach (UploadWebsite w in websites) {
				Uri site;
				string siteHost = Uri.TryCreate(w.Link, UriKind.Absolute, out site) ? site.Host : w.Link;
				if (StringUtil.IsEmpty(siteHost)) {
					continue;
				}
				siteHost = siteHost.ToLowerInvariant();
				if (siteHost.StartsWith("www.")) {
					siteHost = siteHost.Substring(4);
				}
				if (host == siteHost || host.EndsWith("." + siteHost)) {
					return true;
				}
			}
			return false;
		}
		#endregion

		#region Actions
		private delegate void UploadCall(RpcClient client, Upload upload);

		/// <summary>
		/// Runs the call for each upload on a worker thread, one connection for all, and reports
		/// each result; after a failed call the rest are reported failed.
		/// </summary>
		private static void RunEach(string name, List<Upload> uploads, UploadCall call, ActionFinishedDlg finished)
		{
			List<Upload> list = new List<Upload>(uploads);
			ThreadUtil.StartThread(name, delegate {
				int done = 0;
				try {
					using (RpcClient client = RpcClient.Upload()) {
						for (; done < list.Count; done++) {
							call(client, list[done]);
							finished(list[done], true);
						}
					}
				} catch (Exception e) {
					AppLog.Log(name, e);
					for (; done < list.Count; done++) {
						finished(list[done], false);
					}
				}
			});
		}

		private static void SendIds(RpcClient client, Upload upload)
		{
			client.str.SendInt(1);
			client.str.SendLong(upload.ID);
		}

		public static void DeleteUploads(List<Upload> uploads, ActionFinishedDlg finished)
		{
			RunEach("DeleteUploads", uploads, delegate(RpcClient client, Upload u) {
				client.Call("DeleteUploads", false);
				SendIds(client, u);
				client.CheckError();
				u.State = Upload.STATE_DELETED;
			}, finished);
		}

		/// <summary>
		/// Switches automatic uploading of each upload on or off, taking the flags the service
		/// answers.
		/// </summary>
		public static void ToggleAutoUpload(List<Upload> uploads, ActionFinishedDlg finished)
		{
			RunEach("ToggleAutoUpload", uploads, delegate(RpcClient client, Upload u) {
				client.Call("ToggleAutoUpload", false);
				SendIds(client, u);
				client.CheckError();
				foreach (Upload changed in UploadRPC.ReadUploads(client)) {
					u.Flags = changed.Flags;
				}
			}, finished);
		}

		/// <summary>
		/// Sets the state (and its detail) of each upload on the service (administrators).
		/// </summary>
		public static void ChangeUploadState(List<Upload> uploads, string state, string param, ActionFinishedDlg finished)
		{
			RunEach("ChangeUploadState", uploads, delegate(RpcClient client, Upload u) {
				client.Call("SetUploadState", false);
				SendIds(client, u);
				client.str.SendString(state);
				client.str.SendString(param);
				client.CheckError();
			}, finished);
		}

		/// <summary>
		/// Lists uploads on a worker thread: all users' (all, for administrators) or this
		/// account's own; reports the list, or an empty one when the call fails.
		/// </summary>
		public static void QueryUploads(string name, int categoryID, int start, int count, bool all, QueryFinishedDlg finished)
		{
			ThreadUtil.StartThread(name, delegate {
				List<Upload> uploads = new List<Upload>();
				try {
					using (RpcClient client = RpcClient.Upload()) {
						int total;
						uploads = UploadRPC.GetUploadList(client, all ? "*" : "", categoryID, start, count, out total);
					}
				} catch (Exception e) {
					AppLog.Log(name, e);
				}
				Upload running = uploads.Find(delegate(Upload u) { return u.State == Upload.STATE_UPLOADING; });
				finished(uploads, running != null, running == null ? 0 : (int)running.ID);
			});
		}
		#endregion
	}
}
