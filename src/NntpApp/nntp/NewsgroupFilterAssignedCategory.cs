namespace NntpApp.nntp
{
	public class NewsgroupFilterAssignedCategory
	{
	}
}
