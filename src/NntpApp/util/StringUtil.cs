namespace NntpApp.util
{
	public class StringUtil
	{
	}
}
