namespace NntpApp.nntp
{
	public class NewsgroupFilterAllBinary
	{
	}
}
