namespace NntpApp.nntp
{
	public class Garnefen
	{
	}
}
