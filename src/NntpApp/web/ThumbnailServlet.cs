/*
 * Keeps an in-memory cache of JPEG thumbnails keyed by file ID and serves them over HTTP at paths
 * like /t/42.jpg, which GetLink(42) builds. AddThumbnails fills a dictionary for lookup and a list
 * in insertion order for eviction, and the methods that touch them lock on the instance.
 */
using System;
using System.IO;
using System.Collections.Generic;

using NntpApp.nntp.thumbnail;
using NntpApp.util;

namespace NntpApp.web {
	public class ThumbnailServlet : NntpApp.util.httpd.HttpServlet
	{
		public static readonly ThumbnailServlet Instance = new ThumbnailServlet();
		public const string Prefix = "/t/";
		public const string Postfix = ".jpg";
	
		public static string GetLink(long thumbnailID) {
			return Prefix + thumbnailID + Postfix;
		}

		// ---------------------------------------------------

		public Dictionary<long, Thumbnail> IDToThumbnail = new Dictionary<long, Thumbnail>();
		public List<Thumbnail> Thumbnails = new List<Thumbnail>();

		public ThumbnailServlet() {
		}

		public Thumbnail GetThumbnail(long fileID) {
			lock (this) {
				if (!IDToThumbnail.ContainsKey(fileID)) {
					return null;
				}
				return IDToThumbnail[fileID];
			}
		}

		public void AddThumbnails(List<Thumbnail> thumbList) {
			lock(this){
				foreach(Thumbnail thumb in thumbList){
					if (thumb.Content == null || thumb.Content.Length == 0) {
						continue;
					}
					IDToThumbnail[thumb.FileID] = thumb;
					Thumbnails.Add(thumb);
				}
				// Once more than 10000 are held, the earliest added are removed from the front of
				// the list and their IDs from the dictionary.
				while(Thumbnails.Count > 10000){
					Thumbnail old = Thumbnails[0];
					IDToThumbnail.Remove(old.FileID);
					Thumbnails.RemoveAt(0);
				}
			}
		}

		public override void Run(NntpApp.util.httpd.HttpRequest req, NntpApp.util.httpd.HttpResponse res) {
			Thumbnail thumb = GetThumbnail(req);
			if(thumb == null){
				res.SetStatus(404, "Not found");
				return;
			}
			res.Header["Content-Type"] = "image/jpeg";
			res.Header["Content-Length"] = thumb.Content.Length.ToString();
			res.Header["Expires"] = Rfc822Date.Format(DateTime.Now.AddDays(5));
			// 3600 * 5 * 24 = 432000 seconds, the same five days as Expires.
			res.Header["Cache-Control"] = "max-age=" + (3600 * 5 * 24);
			res.Stream.Write(thumb.Content, 0, thumb.Content.Length);
		}

		private Thumbnail GetThumbnail(NntpApp.util.httpd.HttpRequest req) {
			string path = req.Path;
			if (!path.StartsWith(Prefix)) {
				return null;
			}
			if (!path.EndsWith(Postfix)) {
				return null;
			}
			// For /t/42.jpg the substring starts at 3 with length 9 - 4 - 3 = 2, giving "42". Text
			// that does not parse falls back to ID 0.
			long id = StringUtil.ToLong(path.Substring(Prefix.Length, path.Length - Postfix.Length - Prefix.Length), 0);

			lock(this){
				if(!IDToThumbnail.ContainsKey(id)){
					return null;
				}
				return IDToThumbnail[id];
			}
		}
	}
}
