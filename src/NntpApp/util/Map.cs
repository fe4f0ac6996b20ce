namespace NntpApp.util
{
	public class Map<K, V>
	{
	}
}
