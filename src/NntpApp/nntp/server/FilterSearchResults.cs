using System;

namespace NntpApp.nntp.server
{
	public class FilterSearchResults
	{
	}
}
