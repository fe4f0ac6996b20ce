namespace NntpApp.util
{
	public class FileNameUtil
	{
	}
}
