namespace NntpApp.nntp
{
	public class ThreadAnalyser
	{
	}
}
