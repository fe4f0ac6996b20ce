namespace NntpApp.nntp
{
	public class NewsgroupFilterCategory
	{
	}
}
