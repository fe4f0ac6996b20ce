namespace NntpApp.util
{
	public static class VersionUtil
	{
		/// <summary>
		/// The program's key under HKEY_CLASSES_ROOT; the debug menu's reset of the trial-account
		/// record (ApplicationMainMenu) names the same ".nx" key.
		/// </summary>
		public const string AppRegKey = ".nx";
	}
}
