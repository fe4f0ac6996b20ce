namespace NntpApp.util
{
	public class URLEncoding
	{
	}
}
