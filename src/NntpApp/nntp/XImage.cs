namespace NntpApp.nntp
{
	/// <summary>
	/// Names an image of the program without loading it. The low byte is the position in the
	/// lookup tables of Images.InitLookup (007) and WebImages (008), so the order below must follow
	/// theirs; the bits above it are status overlays that Images.Get and WebImages.Get draw on the
	/// base image.
	/// </summary>
	public enum XImage
	{
		None = 0,
		CheckboxOn,
		Folder,
		Text,
		Audio,
		Movie,
		Image,
		Compressed,
		Game,
		Scroll,
		TypeApplication,
		TypeBook,
		MovieErotic,
		FlagDE_Small,
		FlagFR_Small,
		FlagNL_Small,
		FlagIT_Small,
		FlagES_Small,
		AdminDelete,
		PAR,
		Info,
		TypeText,
		TypeUnknown,
		NZB,
		FolderUp,
		AudioPar,
		CompressedPar,
		Newsgroup,
		RatingX,
		RatingComments,
		Rating1,
		Rating2,
		Rating3,
		Rating4,
		Rating5,
		RatingX_S,
		RatingComments_S,
		Rating1_S,
		Rating2_S,
		Rating3_S,
		Rating4_S,
		Rating5_S,
		RatingBad,
		RatingNeutral,
		RatingGood,
		ArrowRightBlue,
		ArrowRightRed,
		Search,
		FlagEN_Small,
		BinOther,
		BinGerman,
		BinEnglish,
		BinVideo,
		BinMusic,
		BinGames,
		BinSoftware,
		BinBooks,
		BinEroticImages,
		BinEroticVideos,
		BinFrench,
		BinItalian,
		BinSpanish,
		BinDutch,

		#region status overlays (WebImages: incomplete, downloaded, requested, refresh, partial, base)
		StatusIncomplete = 0x100,
		Downloaded = 0x200,
		Requested = 0x400,
		StatusWorking = 0x800,
		StatusDownloadingIncomplete = 0x1000,
		Upload = 0x2000,
		#endregion

		#region the overlays by their use (first, second and fourth overlay in Images.Get's order)
		OverlayFailed = StatusIncomplete,
		OverlaySucceeded = Downloaded,
		Overlay4 = StatusWorking,
		IMAGE_OVERLAY_FLAG_OPEN = StatusWorking,
		#endregion

		#region other names the callers use
		NONE = None,
		OK = CheckboxOn,
		NEWSGROUP = Newsgroup,
		NEWSGROUP_LIST = Folder,
		Newspaper = Newsgroup,
		FILE_FAVORITE = NZB,
		WEB = ArrowRightBlue,
		APPLET = TypeApplication,
		ArrowWhiteRight = ArrowRightBlue,
		Star2 = RatingGood,
		#endregion
	}
}
