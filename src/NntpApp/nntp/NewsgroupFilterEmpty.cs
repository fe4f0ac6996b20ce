namespace NntpApp.nntp
{
	public class NewsgroupFilterEmpty
	{
	}
}
