using System;

namespace NntpApp.nntp.upload
{
	public class UploadWishlist
	{
	}
}
