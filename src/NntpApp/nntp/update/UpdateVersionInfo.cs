using System;

namespace NntpApp.nntp.update
{
	public class UpdateVersionInfo
	{
	}
}
