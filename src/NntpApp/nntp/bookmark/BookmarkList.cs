using System;

namespace NntpApp.nntp.bookmark {
	public class BookmarkList {
		public static BookmarkList Instance;
	}
}
