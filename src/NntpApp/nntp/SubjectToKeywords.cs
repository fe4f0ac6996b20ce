namespace NntpApp.nntp
{
	public class SubjectToKeywords
	{
	}
}
