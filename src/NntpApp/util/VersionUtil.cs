namespace NntpApp.util
{
	public class VersionUtil
	{
	}
}
