namespace NntpApp.util
{
	public class NntpUtil
	{
	}
}
