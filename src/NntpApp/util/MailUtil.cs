namespace NntpApp.util
{
	public class MailUtil
	{
	}
}
