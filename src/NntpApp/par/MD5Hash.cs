namespace NntpApp.par
{
	public class MD5Hash
	{
	}
}
