namespace NntpApp.util
{
	public class ListUtil
	{
	}
}
