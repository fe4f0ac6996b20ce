namespace NntpApp.nntp.codec
{
	public class ArticleDecoder
	{
	}
}
