/*
 * Lists the two writing features, chat and comments, that can be disabled.
 */
namespace NntpApp
{
	public enum DisabledFeature
	{
		ChatWritingDisabled,
		CommentWritingDisabled
	}
}
