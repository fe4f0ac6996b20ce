namespace NntpApp.nntp.server
{
	public enum PresetGroupCategory
	{
	}
}
