namespace NntpApp.nntp
{
	public class Author
	{
	}
}
