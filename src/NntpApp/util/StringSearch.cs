namespace NntpApp.util
{
	public class StringSearch
	{
	}
}
