namespace NntpApp.util
{
	public class StringLetterPattern
	{
	}
}
