namespace NntpApp.nntp
{
	public class SubjectToTitle
	{
	}
}
