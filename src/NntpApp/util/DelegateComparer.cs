namespace NntpApp.util
{
	public class DelegateComparer<T>
	{
	}
}
