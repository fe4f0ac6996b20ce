using System;

namespace NntpApp.nntp.thumbnail
{
	public class ThumbnailLoader
	{
	}
}
