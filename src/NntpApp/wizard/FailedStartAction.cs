/*
 * Choices for what follows a failed start, with None as the default.
 */
namespace NntpApp.wizard
{
	public enum FailedStartAction
	{
		None,
		Info,
		OpenGarnefen,
		LoadAllFiles
	}
}
