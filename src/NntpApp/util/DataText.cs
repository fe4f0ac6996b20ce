namespace NntpApp.util
{
	public class DataText
	{
	}
}
