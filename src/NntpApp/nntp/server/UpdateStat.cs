/*
 * Plain holder for a version string with a count and a percentage.
 */
using System;

namespace NntpApp.nntp.server
{
	public class UpdateStat
	{
		public string Version;
		public int Count;
		public int Percent;
	}
}
