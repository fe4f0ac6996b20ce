/*
 * Numbered tab identifiers for the web interface, with zero meaning none.
 */
namespace NntpApp.web
{
	public enum SelectedTabEnum
	{
		None = 0,
		Newsgroups = 1,
		Search = 2,
		Transferlist = 3,
		Wizard = 4,
		Pause = 5,
		Files = 6,
		Settings = 7,
		MemberArea = 8,
		Help = 9
	}
}
