namespace NntpApp.util
{
	public class NetworkUtil
	{
	}
}
