/*
 * Callback returning bool, given a caller object, one Thumbnail and the total thumbnail count.
 */
using NntpApp.nntp.thumbnail;

namespace NntpApp.nntp.server {
	public delegate bool ReceiveThumbnailDlg(object param, Thumbnail thumbnail, int totalCountThumbnails);
}
