using System;
using System.Collections.Generic;
using NntpApp.util;

namespace NntpApp.nntp.upload
{
	/// <summary>
	/// A post a user hands to the service to be uploaded to a newsgroup: the links of its
	/// files, title, poster, NFO text, group and category, and the state the service reports.
	/// </summary>
	public class Upload
	{
		#region Constants
		public const string STATE_WAITING = "waiting";
		public const string STATE_UPLOADING = "uploading";
		public const string STATE_DONE = "done";
		public const string STATE_ERROR = "error";
		public const string STATE_RETRY_ERROR = "retry_error";
		public const string STATE_CANCELED = "canceled";
		public const string STATE_DELETED = "deleted";

		public const int FLAG_AUTO_UPLOAD = 1;
		public const int FLAG_UPLOAD_ERROR = 2;
		public const int FLAG_UPLOAD_FROM_RSS = 4;
		public const int FLAG_UPLOAD_RETRY = 8;

		private static readonly XResource resources = new XResource("Upload");
		#endregion

		#region Fields
		public long ID;
		public string Title = "";
		public string[] Links = new string[0];
		public string Author = "";
		public string Comment = "";
		public string Newsgroup = "";
		public int CategoryID;
		public bool AddSignature;
		public string State = STATE_WAITING;
		public string StateParam;
		public DateTime Created;
		public DateTime Uploaded;
		public long GarnefenID;
		public long FileSize;
		public int Flags;
		public int Type;
		public int Rating = -1;
		public bool IsComment;
		#endregion

		public Upload() {}

		#region Properties
		public bool FlagAutoUpload { get { return (Flags & FLAG_AUTO_UPLOAD) != 0; } }
		public bool FlagUploadError { get { return (Flags & FLAG_UPLOAD_ERROR) != 0; } }
		public bool FlagUploadFromRss { get { return (Flags & FLAG_UPLOAD_FROM_RSS) != 0; } }
		public bool FlagUploadRetry { get { return (Flags & FLAG_UPLOAD_RETRY) != 0; } }

		/// <summary>
		/// The upload came from an RSS feed.
		/// </summary>
		public bool IsRSS {
			get { return FlagUploadFromRss; }
		}

		/// <summary>
		/// The localized name of the category.
		/// </summary>
		public string Category {
			get {
				NntpApp.nntp.server.PresetGroupCategory category = NntpApp.nntp.server.PresetGroupCategory.GetByID(CategoryID);
				return category != null ? category.Name : resources.Get("Category." + CategoryID, CategoryID.ToString());
			}
		}

		public string StateLocalized {
			get { return GetLocalizedState(State, StateParam); }
		}
		#endregion

		/// <summary>
		/// The localized name of the state, with its detail after a colon when there is one.
		/// </summary>
		public static string GetLocalizedState(string state, string param)
		{
			string name = resources.Get("State." + state, state);
			return StringUtil.IsEmpty(param) ? name : name + ": " + param;
		}

		public Upload Clone()
		{
			Upload u = (Upload)MemberwiseClone();
			u.Links = (string[])Links.Clone();
			return u;
		}

		/// <summary>
		/// The thread the upload became on the service (its id, title and group).
		/// </summary>
		public Garnefen ToGarnefen()
		{
			Garnefen g = new Garnefen();
			g.GarnefenID = GarnefenID;
			g.MessageID = GarnefenID.ToString();
			g.Title = Title;
			g.Newsgroup = Newsgroup;
			g.User = Author;
			g.Size = FileSize;
			g.FlagUpload = true;
			return g;
		}

		/// <summary>
		/// The threads of the uploads that became one.
		/// </summary>
		public static List<Garnefen> ToGarnefenList(List<Upload> uploads)
		{
			List<Garnefen> list = new List<Garnefen>();
			foreach (Upload u in uploads) {
				if (u.GarnefenID > 0) {
					list.Add(u.ToGarnefen());
				}
			}
			return list;
		}

		/// <summary>
		/// Sorts by one of the UploadProp properties (else by creation), ties by id.
		/// </summary>
		public static void Sort(List<Upload> uploads, string property, bool ascending)
		{
			uploads.Sort(delegate(Upload a, Upload b) {
				int c;
				switch (property) {
				case UploadProp.TITLE: c = string.Compare(a.Title, b.Title, StringComparison.OrdinalIgnoreCase); break;
				case UploadProp.AUTHOR: c = string.Compare(a.Author, b.Author, StringComparison.OrdinalIgnoreCase); break;
				case UploadProp.NEWSGROUP: c = string.Compare(a.Newsgroup, b.Newsgroup, StringComparison.OrdinalIgnoreCase); break;
				case UploadProp.CATEGORY: c = string.Compare(a.Category, b.Category, StringComparison.OrdinalIgnoreCase); break;
				case UploadProp.UPLOADED: c = a.Uploaded.CompareTo(b.Uploaded); break;
				case UploadProp.FILE_SIZE: c = a.FileSize.CompareTo(b.FileSize); break;
				case UploadProp.STATE: c = string.Compare(a.StateLocalized, b.StateLocalized, StringComparison.OrdinalIgnoreCase); break;
				case UploadProp.RATING: c = a.Rating.CompareTo(b.Rating); break;
				default: c = a.Created.CompareTo(b.Created); break;
				}
				if (c == 0) {
					c = a.ID.CompareTo(b.ID);
				}
				return ascending ? c : -c;
			});
		}
	}
}
