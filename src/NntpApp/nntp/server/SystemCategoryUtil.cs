namespace NntpApp.nntp.server
{
	public class SystemCategoryUtil
	{
	}
}
