namespace NntpApp.util
{
	public class FileUtil
	{
	}
}
