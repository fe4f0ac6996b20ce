namespace NntpApp.nntp
{
	public class CategoryNewsgroup
	{
	}
}
