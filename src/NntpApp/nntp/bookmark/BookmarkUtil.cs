/*
 * Chooses the icon shown for a bookmark from its target type. Thread and newsgroup icons come from
 * NntpUtil when their objects are available. NZB and web-page types get fixed images, and any
 * other type gets APPLET.
 */
namespace NntpApp.nntp.bookmark {
	public static class BookmarkUtil {

		/// <summary>
		/// Garnefen and Newsgroup bookmarks fall back to generic icons when their object is not
		/// loaded.
		/// </summary>
		public static XImage GetIcon( Bookmark bookmark ) {
			var type = bookmark.TargetType;

			switch( type ) {
				case BookmarkType.Garnefen:
					if( bookmark.Garnefen != null )
						return util.NntpUtil.GetThreadIcon( bookmark.Garnefen, false, false );
					else
						return XImage.NEWSGROUP_LIST;
				case BookmarkType.NZB:
					return XImage.FILE_FAVORITE;
				case BookmarkType.PAGE:
				case BookmarkType.YOUTUBE:
				case BookmarkType.VEVO:
					return XImage.WEB;
				case BookmarkType.Newsgroup:
					if( bookmark.Newsgroup != null ) {
						return util.NntpUtil.GetNewsgroupIcon( bookmark.Newsgroup );
					} else {
						// When no newsgroup object is loaded, the group name from the parsed link
						// is used. The subscribed entry is preferred, else a new Newsgroup is
						// built from the name; an unparsable link or one without a group yields
						// NEWSGROUP.
						var link = LinkFactory.Instance.ParseLink( bookmark.Link );
						if( link != null && link.Newsgroup != null ) {
							var newsgroup = NewsgroupList.Subscribed.Find( link.Newsgroup ) ?? new Newsgroup( link.Newsgroup );
							return util.NntpUtil.GetNewsgroupIcon( newsgroup );
						} else {
							return XImage.NEWSGROUP;
						}
					}
				default:
					return XImage.APPLET;
			}
		}
	}

}
