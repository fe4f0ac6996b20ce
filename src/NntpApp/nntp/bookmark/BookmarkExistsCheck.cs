/*
 * Prunes bookmarks whose thread no longer exists on the server. Run skips the check when the last
 * successful one was under a day ago; otherwise it starts a background thread. That thread waits
 * ten minutes, collects Garnefen and NZB bookmarks whose links parse to thread links with positive
 * IDs, and asks the IDLE RPC server which IDs exist. It removes the bookmarks for IDs reported
 * missing and records the check time only if the RPC call did not fail.
 */
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.util;
using System;
using System.Collections.Generic;
using System.Threading;

namespace NntpApp.nntp.bookmark {

	public class BookmarkExistsCheck {

		public static readonly BookmarkExistsCheck Instance = new BookmarkExistsCheck();

		private BookmarkExistsCheck() {
		}

		public void Run() {
			var lastCheck = AppConfig.Instance.GetLastBookmarkCheck();
			// MinValue means no check was ever recorded. A check 6 hours ago gives 0.25 days and
			// returns early; a negative span from a clock set back, or one of 1 day or more, runs
			// the check.
			if( lastCheck != DateTime.MinValue ) {
				var days = (DateTime.Now - lastCheck).TotalDays;
				if( days > 0 && days < 1 )
					return;
			}

			ThreadUtil.StartThread( "CheckBookmarks", new ThreadStart( _Run ) );
		}

		private void _Run() {
			try {
				// All work waits ten minutes after the thread starts.
				Thread.Sleep( new TimeSpan( 0, 10, 0 ) );

				var bookmarks = new List<Bookmark>();
				bookmarks.AddRange( BookmarkList.Instance.GetList( BookmarkType.Garnefen ) );
				bookmarks.AddRange( BookmarkList.Instance.GetList( BookmarkType.NZB ) );

				var idToBookmark = new Map<long, Bookmark>();
				var ids = new List<long>();
				foreach( var bookmark in bookmarks ) {
					try {
						var link = LinkFactory.Instance.ParseLink( bookmark.Link );
						if( link != null && link.IsThreadLink && link.ID > 0 ) {
							// When two bookmarks share an ID, the later one replaces the earlier
							// in the map, so only the last bookmark with that ID can be removed.
							idToBookmark[link.ID] = bookmark;
							ids.Add( link.ID );
						}
					} catch(Exception ex) {
						AppLog.Log( ex );
					}
				}

				var checkSucceed = true;
				if( ids.Count > 0 ) {
					var exist = new Set<long>();
					var notExist = new Set<long>();
					try {
						using( var client = new RpcClient( RpcClient.ServerType.IDLE ) ) {
							client.GarnefenExists( ids.ToArray(), ref exist, ref notExist );
						}
					} catch(Exception) {
						// A failed RPC call leaves the check time unset, so the next Run tries
						// again; an empty ID list still counts as success.
						checkSucceed = false;
					}

					if( checkSucceed ) {
						var bookmarksToRemove = new List<Bookmark>();
						// Removes the bookmarks whose IDs come back in the notExist set; IDs in
						// exist are left alone.
						foreach( var id in notExist ) {
							var bookmark = idToBookmark[id];
							if( bookmark != null )
								bookmarksToRemove.Add( bookmark );
						}

						if( bookmarksToRemove.Count > 0 ) {
							try {
								foreach( var bookmark in bookmarksToRemove ) {
									BookmarkList.Instance.RemoveBookmark( bookmark );
								}
							} catch(Exception ex) {
								// A failing removal stops the remaining removals, but the check
								// time is still recorded below.
								AppLog.Log( "Remove bookmark", ex );
							}
						}
					}
				}

				if( checkSucceed ) {
					AppConfig.Instance.SetLastBookmarkCheck();
				}
			} catch(Exception ex) {
				AppLog.Log( "BookmarkCheck", ex );
			}
		}

	}

}
