namespace NntpApp.nntp
{
	public class MessageBuilder
	{
	}
}
