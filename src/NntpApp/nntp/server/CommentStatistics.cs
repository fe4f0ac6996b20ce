using System;

namespace NntpApp.nntp.server
{
	public class CommentStatistics
	{
	}
}
