namespace NntpApp.util
{
	public class ThreadUtil
	{
	}
}
