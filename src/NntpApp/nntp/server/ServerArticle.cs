namespace NntpApp.nntp.server
{
	public class ServerArticle
	{
	}
}
