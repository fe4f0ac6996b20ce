namespace NntpApp.nntp.watch
{
	/// <summary>
	/// Names the watch list window uses: its table's column and settings key, its worker
	/// thread, and the keys of its texts.
	/// </summary>
	public static class WatchVARS
	{
		public const string Table = "WatchCfg";
		public const string Col_Name = "name";
		public const string Hdr_Name = "Name";
		public const string LoadThreadName = "WatchCfgLoad";

		public const string Menu_Config = "Menu_Config";
		public const string Menu_Add = "Menu_Add";
		public const string Menu_Edit = "Menu_Edit";
		public const string Menu_Remove = "Menu_Remove";

		public const string Err_TooManyWatchEditors = "Err_TooManyWatchEditors";
		public const string Err_OpenEditor_Title = "Err_OpenEditor_Title";
		public const string Msg_ConfirmDeleteSingle = "Msg_ConfirmDeleteSingle";
		public const string Msg_Delete_Title = "Msg_Delete_Title";
	}
}
