namespace NntpApp.util
{
	public class Set<T>
	{
	}
}
