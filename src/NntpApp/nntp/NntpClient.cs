namespace NntpApp.nntp
{
	public class NntpClient
	{
	}
}
