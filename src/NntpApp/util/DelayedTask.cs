namespace NntpApp.util
{
	public class DelayedTask
	{
	}
}
