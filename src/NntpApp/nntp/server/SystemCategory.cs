namespace NntpApp.nntp.server
{
	public class SystemCategory
	{
	}
}
