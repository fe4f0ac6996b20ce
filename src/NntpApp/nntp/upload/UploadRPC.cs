using System;
using System.Collections.Generic;
using NntpApp.nntp.server;

namespace NntpApp.nntp.upload
{
	/// <summary>
	/// The service calls on uploads, made on a connection the caller opens.
	/// </summary>
	public static class UploadRPC
	{
		private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// A page of uploads: kind "latest" or "best" (and their "upload_" forms) for all users'
		/// uploads, "" for the signed-in user's own, "*" for all (administrators), else those of
		/// that poster; category 0 for every category.
		/// </summary>
		public static List<Upload> GetUploadList(RpcClient client, string kind, int categoryID, int start, int count, out int total)
		{
			client.Call("GetUploadList", false);
			client.str.SendString(kind);
			client.str.SendInt(categoryID);
			client.str.SendInt(start);
			client.str.SendInt(count);
			client.CheckError();
			total = client.str.GetInt();
			return ReadUploads(client);
		}

		internal static List<Upload> ReadUploads(RpcClient client)
		{
			int n = client.str.GetInt();
			List<Upload> list = new List<Upload>(n);
			for (int i = 0; i < n; i++) {
				list.Add(ReadUpload(client));
			}
			return list;
		}

		private static Upload ReadUpload(RpcClient client)
		{
			RpcStream str = client.str;
			Upload u = new Upload();
			u.ID = str.GetLong();
			u.Title = str.GetString();
			u.Links = new string[str.GetInt()];
			for (int i = 0; i < u.Links.Length; i++) {
				u.Links[i] = str.GetString();
			}
			u.Author = str.GetString();
			u.Comment = str.GetString();
			u.Newsgroup = str.GetString();
			u.CategoryID = str.GetInt();
			u.AddSignature = str.GetBool();
			u.State = str.GetString();
			u.Created = FromMillis(str.GetLong());
			u.Uploaded = FromMillis(str.GetLong());
			u.GarnefenID = str.GetLong();
			u.FileSize = str.GetLong();
			u.Flags = str.GetInt();
			u.Type = str.GetInt();
			str.GetString();
			u.Rating = str.GetInt();
			u.IsComment = !string.IsNullOrEmpty(u.Comment);
			return u;
		}

		private static DateTime FromMillis(long millis)
		{
			return millis == 0 ? DateTime.MinValue : Epoch.AddMilliseconds(millis).ToLocalTime();
		}

		private static void SendUpload(RpcClient client, string title, string[] links, string author, string comment, string newsgroup, int categoryID, bool addSignature)
		{
			RpcStream str = client.str;
			str.SendString(title);
			str.SendInt(links.Length);
			foreach (string link in links) {
				str.SendString(link);
			}
			str.SendString(author);
			str.SendString(comment);
			str.SendString(newsgroup);
			str.SendInt(categoryID);
			str.SendBool(addSignature);
		}

		/// <summary>
		/// Hands the upload to the service; it gets its id.
		/// </summary>
		public static void CreateUpload(RpcClient client, Upload upload)
		{
			client.Call("CreateUpload", false);
			SendUpload(client, upload.Title, upload.Links, upload.Author, upload.Comment, upload.Newsgroup, upload.CategoryID, upload.AddSignature);
			client.CheckError();
			upload.ID = client.str.GetLong();
		}

		public static void UpdateUpload(RpcClient client, long id, string title, string[] links, string author, string comment, string newsgroup, int categoryID, bool addSignature)
		{
			client.Call("UpdateUpload", false);
			client.str.SendLong(id);
			SendUpload(client, title, links, author, comment, newsgroup, categoryID, addSignature);
			client.CheckError();
		}

		/// <summary>
		/// The NFO text of the upload, or null.
		/// </summary>
		public static string GetUploadNfo(RpcClient client, long id)
		{
			client.Call("GetUploadNfo", false);
			client.str.SendLong(id);
			client.CheckError();
			return client.str.GetString();
		}

		/// <summary>
		/// What the service did with the upload, a line each.
		/// </summary>
		public static string GetLog(RpcClient client, long id)
		{
			client.Call("GetUploadLog", false);
			client.str.SendLong(id);
			client.CheckError();
			return client.str.GetString();
		}

		public static List<UploadWebsite> GetUploadWebsites(RpcClient client)
		{
			client.Call("GetUploadWebsites", false);
			client.CheckError();
			int n = client.str.GetInt();
			List<UploadWebsite> list = new List<UploadWebsite>(n);
			for (int i = 0; i < n; i++) {
				UploadWebsite w = new UploadWebsite();
				w.Name = client.str.GetString();
				w.Link = client.str.GetString();
				w.Category = client.str.GetString();
				w.Language = client.str.GetString();
				list.Add(w);
			}
			return list;
		}
	}
}
