/*
 * Windows-side helpers for uploads. The log and the nfo text are fetched over RPC on a worker
 * thread, and the resulting form is then created on the main thread. Other members choose a list
 * icon from flags and type bits, open the first link or the file group, and run the modal
 * new-upload dialog, which reports whether the user confirmed.
 */
using System.Drawing;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.forms;
using NntpApp.nntp.server;
using NntpApp.util;
using ZalraDor.upload;

namespace NntpApp.nntp.upload
{
	/// <summary>
	/// utility methods for uploads
	/// </summary>
	public class UploadUtilWindows
	{
		#region ShowLog

		// show log of upload
		public static void ShowLog(Upload upload)
		{
			if (upload == null)
			{
				return;
			}

			// The RPC call runs off the UI thread, and the client is disposed before the form is
			// created on the main thread.
			ThreadUtil.StartThread(XU.Name, delegate
			{
				string text;
				using (RpcClient client = RpcClient.Upload())
				{
					text = UploadRPC.GetLog(client, upload.ID);
				}
				ThreadUtilWindows.RunInMainThreadWait(delegate
					{
						UploadLog frm = new UploadLog(upload, text);
						frm.Show();
					}
				);
			});
		}

		#endregion

		#region GetIcon

		// get upload icon
		public static Image GetIcon(Upload upload)
		{
			// For admins, the RSS and auto-upload flags take priority over the type icon; for
			// everyone else, only the type icon is used, with the NZB image as the fallback.
			if (Program.IsFreezoneAdmin && upload != null)
			{
				if (upload.IsRSS)
				{
					if (upload.FlagUploadError)
					{
						return GraphicsUtil.CombineImages(Images.RSS_Orange, Images.Warning);
					} else
					{
						return upload.FlagAutoUpload ? Images.GetUpload(Images.RSS_Orange) : Images.RSS_Orange;
					}
				} else if (upload.FlagUploadFromRss)
				{
					if (upload.FlagUploadRetry)
					{
						return GraphicsUtil.CombineImages(Images.RSS_Blue, Images.Warning);
					} else
					{
						return upload.FlagAutoUpload ? Images.GetUpload(Images.RSS_Blue) : Images.RSS_Blue;
					}
				} else if (upload.FlagAutoUpload)
				{
					return Images.ArrowRightGreen;
				}
			}

			Image imgType = GetTypeIcon(upload);
			if (imgType != null)
			{
				return Images.GetUpload(imgType);
			}

			return Images.GetUpload(Images.NZB);
		}

		// get type icon for upload
		private static Image GetTypeIcon(Upload upload)
		{
			if (upload == null || upload.Type == 0)
			{
				return null;
			}
			int main = upload.Type;
			// Bit 1024 marks the par variant and the low ten bits hold the main type. For example,
			// Type 1026 gives par=true and main=2, so AudioPar is returned.
			bool par = ((main & 1024) != 0);
			main &= 1023;

			if (main == 1)
			{
				return Images.Image;
			} else if (main == 2)
			{
				return (par ? Images.AudioPar : Images.Audio);
			} else if (main == 3)
			{
				return Images.Movie;
			} else if (main == 4)
			{
				return (par ? Images.CompressedPar : Images.Compressed);
			}

			// Unknown main types return null, so GetIcon falls back to the NZB image.
			return null;
		}

		#endregion

		#region ShowNfoForUpload

		// download nfo for upload from server
		public static void ShowNfoForUpload(Upload upload)
		{
			// Only uploads flagged as comments have an nfo. If the server returns empty text, no
			// viewer opens.
			if (upload == null || !upload.IsComment)
			{
				return;
			}
			
			ThreadUtil.StartThread(XU.Name, delegate
			{
				string nfo;
				using (RpcClient client = new RpcClient(RpcClient.ServerType.BackendForum))
				{
					nfo = UploadRPC.GetUploadNfo(client, upload.ID);
				}

				if (StringUtil.IsNotEmpty(nfo))
				{
					ThreadUtilWindows.RunInMainThreadWait(ZalraDor.forms.ZalraDorForm.Instance, delegate
					{
						NfoViewer frm = new NfoViewer(upload.Title, nfo);
						frm.Show();
					});
				}
			});
		}

		#endregion

		#region OpenUploadLink

		/// <summary>open Upload.Link in browser</summary>
		public static void OpenUploadLink(Upload upload)
		{
			// Only the first link is used, and only when UploadUtil accepts it as a valid upload
			// link.
			if (upload == null || upload.Links.Length == 0 || !UploadUtil.IsValidUploadLink(upload.Links[0]))
			{
				return;
			}

			WinUtil.OpenURL(upload.Links[0]);
		}

		#endregion

		#region OpenUploadGarnefen

		/// <summary>open Upload.GarneFen in Garnefen-Window</summary>
		public static bool OpenUploadGarnefen(Upload upload)
		{
			// A GarnefenID of 0 means there is no file group to open, and false lets the caller
			// know nothing was opened.
			if (upload == null || upload.GarnefenID == 0)
			{
				return false;
			}

			Garnefen garnefen = upload.ToGarnefen();
			ZalraDorUtil.OpenGarnefen(ZalraDor.forms.ZalraDorForm.Instance, garnefen, false, false);
			return true;
		}

		#endregion
		
		#region ShowNewUploadForm

		// show new/edit upload form
		public static bool ShowNewUploadForm(bool isRSS)
		{
			return ShowNewUploadForm(null, null, null, isRSS);
		}

		// show new/edit upload form
		public static bool ShowNewUploadForm(Upload upload, string title, string url, bool isRSS)
		{
			// When uploads are not allowed, the dialog is never shown and false is returned.
			if (!Program.UploadAllowed)
			{
				return false;
			}

			bool changed;
			using (NewUploadForm frm = new NewUploadForm(upload, title, url, isRSS))
			{
				// Only an OK result counts as a change; the using block disposes the modal form
				// afterwards.
				changed = (frm.ShowDialog(ZalraDor.forms.ZalraDorForm.Instance) == DialogResult.OK);
			}
			return changed;
		}

		#endregion
	}
}
