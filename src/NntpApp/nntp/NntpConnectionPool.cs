namespace NntpApp.nntp
{
	public class NntpConnectionPool
	{
	}
}
