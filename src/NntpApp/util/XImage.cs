namespace NntpApp.util
{
	public class XImage
	{
	}
}
