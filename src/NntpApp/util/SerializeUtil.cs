namespace NntpApp.util
{
	public class SerializeUtil
	{
	}
}
