namespace NntpApp.nntp
{
	public class NewsServer
	{
	}
}
