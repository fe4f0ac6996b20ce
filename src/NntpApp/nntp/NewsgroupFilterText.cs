namespace NntpApp.nntp
{
	public class NewsgroupFilterText
	{
	}
}
