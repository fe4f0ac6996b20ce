using System.Threading;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.nntp.upload;
using NntpApp.util;

namespace NntpApp.nntp.upload
{
	/// <summary>
	/// utility methods for garnefen tables
	/// </summary>
	public class UploadTableUtil
	{
		#region Variables

		private static readonly XResource _resource = new XResource();

		// Keys of the info column (see AddColumnInfo) and of the links column.
		public const string COLUMN_info = "";
		public const string COLUMN_links = "links";

		#endregion

		#region AddColumnInfo

		// add info column to table
		public static void AddColumnInfo(Table<Upload> table)
		{
			// The info column has an empty key. The double-click handler matches on that empty
			// key, so another column with an empty key would also open the NFO.
			Table<Upload>.Column col = table.AddColumn("", "", 20);
			col.AddImage(delegate(Upload upload)
			{
				if (upload.IsComment)
				{
					return Images.Info;
				}
				return null;
			},
				20
			);

			// Each call adds another handler, so calling this twice on one table opens the NFO
			// twice.
			table.DoubleClickItem += delegate(Upload upload, int index, string column)
			{
				if (column == "")
				{
					UploadUtilWindows.ShowNfoForUpload(upload);
				}
			};
		}

		#endregion

		#region AddColumnRating

		// add rating column to table
		public static void AddColumnRating(Control control, Table<Upload> table)
		{
			Table<Upload>.Column col = table.AddRatingColumn("", "", 44);
			col.AddImage(delegate(Upload upload)
				{
					return Images.Get(NntpUtil.GetUploadRatingStars(upload));
				},
				44
			);

			table.DoubleClickItem += delegate(Upload upload, int index, string column)
			{
				// This handler listens for the Comments column key, not for this rating column's
				// empty key. A GarnefenID of 0 means there is no file group to open.
				if (column == UploadColumn.Comments && upload.GarnefenID != 0)
				{
					ZalraDorUtil.OpenGarnefen(control, upload.ToGarnefen(), GarnefenView.IconStubInfo);
				}
			};
		}

		#endregion

		#region AddColumnIcon

		// add icon column to table
		public static void AddColumnIcon(Table<Upload> table)
		{
			Table<Upload>.Column col = table.AddColumn("", "", 20);
			col.MaxWidth = 20;
			col.CanSort = false;
			col.AddImage(delegate(Upload upload)
				{
					return UploadUtilWindows.GetIcon(upload);
				},
				20
			);
		}

		#endregion

		#region AddColumnTitle

		// add title column to table
		public static void AddColumnTitle(Table<Upload> table, int width)
		{
			Table<Upload>.Column col = table.AddColumn(UploadColumn.Title, _resource[XU.ColumnTitle], width);
			col.AddTextStyle(delegate(Upload upload)
				{
					if (upload == null)
					{
						return null;
					}

					// The colours follow a fixed priority: deleted beats auto-upload (admins
					// only), which beats downloading.
					XColor color = XColor.Black;
					if (upload.State == UploadState.Deleted)
					{
						color = XColor.DarkRed;
					} else if (Program.IsFreezoneAdmin && upload.FlagAutoUpload)
					{
						color = XColor.DarkGreen;
					} else if (IsDownloading(upload))
					{
						color = XColor.DarkBlue;
					}
					return new XTextStyle(upload.Title, color);
				}
			);
		}

		#endregion

		#region IsDownloading

		// is upload currently downloading?
		private static bool IsDownloading(Upload upload)
		{
			// IDs of zero or below are never looked up as download status.
			if (upload == null || upload.GarnefenID <= 0)
			{
				return false;
			}
			ArticleStatus.Status status = ArticleStatus.Instance.Get(upload.GarnefenID.ToString(), false);
			return status != null && status.ThreadState == ViewState.Download;
		}

		#endregion
	}
}
