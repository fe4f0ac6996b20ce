/*
 * Holds the application's icon and background images as static ImageObject fields, each created by
 * Get from a resource file name. Some fields are aliases, so several UI roles share one object. A
 * second path maps XImage values to images. InitLookup fills a table indexed by the enum's integer
 * value. Get(XImage) reads that table directly or, for values outside it, takes the low byte as
 * the base image and overlays a status badge through GraphicsUtil.CombineImages. InitLookup must
 * run before Get(XImage), because the table starts out null.
 */
namespace NntpApp;
using System;
using System.Drawing;
using NntpApp.util;
using NntpApp.nntp;

public static class Images
{
    /// <summary>
    /// Static initializers run once, in textual order, when the class is first used, and each field
    /// here then holds its own ImageObject instance.
    /// </summary>
    public static ImageObject Search = Get("search2.png");
    public static ImageObject SearchSmall = Get("search_small.png");
    public static ImageObject Info = Get("info.png");
    public static ImageObject InfoSmall = Get("info_small.png");
    public static ImageObject Newsgroup = Get("type_newsgroup.png");
    public static ImageObject SelectAllNewsgroups = Get("type_all.png");
    public static ImageObject PAR = Get("type_par.png");
    public static ImageObject NZB = Get("documents2.png");
    public static ImageObject Audio = Get("type_audio.png");
    public static ImageObject AudioPar = Get("type_audio.png");
    public static ImageObject Compressed = Get("type_compressed.png");
    public static ImageObject CompressedPar = Get("type_compressed_par.png");

    public static ImageObject TypeText = Get("type_text.png");
    public static ImageObject TypeUnknown = Get("type_unknown.png");
    public static ImageObject TypeBook = Get("type_book.png");
    public static ImageObject TypeApplication = Get("type_app.png");
    public static ImageObject Game = Get("type_game.png");
    public static ImageObject Image = Get("type_image.png");
    public static ImageObject Movie = Get("type_movie.png");
    public static ImageObject MovieErotic = Get("type_movie_xxx.png");
    public static ImageObject Comments = Get("comments2.png");
    public static ImageObject Wizard = Get("wizard.png");
    public static ImageObject Refresh = Get("refresh.png");
    public static ImageObject Notification = Get("notification.png");
    public static ImageObject ArrowRightBlue = Get("arrow_right_blue.png");
    public static ImageObject ArrowRightRed = Get("arrow_right_red.png");
    public static ImageObject ArrowRefreshSmall = Get("arrow_refresh_small.png");
    public static ImageObject RSS_Orange = Get("rss_orange.png");
    public static ImageObject RSS_Blue = Get("rss_blue.png");

    /// <summary>
    /// Large flags exist for DE, EN, FR and ES; the small set below adds NL and IT, and only the
    /// small variants appear in the XImage lookup table.
    /// </summary>
    public static ImageObject FlagDE = Get("flag_de.png");
    public static ImageObject FlagEN = Get("flag_en.png");
    public static ImageObject FlagFR = Get("flag_fr.png");
    public static ImageObject FlagES = Get("flag_es.png");

    public static ImageObject FlagDE_Small = Get("flag_de_small.png");
    public static ImageObject FlagEN_Small = Get("flag_en.png");
    public static ImageObject FlagFR_Small = Get("flag_fr_small.png");
    public static ImageObject FlagNL_Small = Get("flag_nl_small.png");
    public static ImageObject FlagIT_Small = Get("flag_it_small.png");
    public static ImageObject FlagES_Small = Get("flag_es_small.png");

    public static ImageObject CheckboxOn = Get("checkbox_on.png");
    public static ImageObject CheckboxOff = Get("checkbox_off.png");

    /// <summary>
    /// Field names and file names differ in places (ToolbarNewsgroups reads toolbar_home.png,
    /// ToolbarUpload reads toolbar_freezone.png), so search by file name when replacing artwork.
    /// </summary>
    public static ImageObject ToolbarChat = Get("toolbar_chat.png");
    public static ImageObject ToolbarFiles = Get("toolbar_files.png");
    public static ImageObject ToolbarNewsgroups = Get("toolbar_home.png");
    public static ImageObject ToolbarPause = Get("toolbar_pause.png");
    public static ImageObject ToolbarSearch = Get("toolbar_search.png");
    public static ImageObject ToolbarSettings = Get("toolbar_settings.png");
    public static ImageObject ToolbarTransferlist = Get("toolbar_transferlist.png");
    public static ImageObject ToolbarWizard = Get("toolbar_wizard.png");
    public static ImageObject ToolbarOrder = Get("toolbar_order.png");
    public static ImageObject ToolbarUpload = Get("toolbar_freezone.png");
    public static ImageObject ToolbarMemberArea = Get("toolbar_memberarea.png");
    public static ImageObject ToolbarHelp = Get("toolbar_help.png");

    public static ImageObject Background1 = Get("background1.png");
    public static ImageObject Background1Dark = Get("background1_dark.png");
    public static ImageObject Background2 = Get("background2.png");
    public static ImageObject Background3 = Get("background3.png");
    public static ImageObject BackgroundChat = Get("background_chat.png");

    /// <summary>
    /// RatingX, RatingComments, Rating1 to Rating5 and the Good, Neutral and Bad variants each have
    /// a fixed slot in the XImage table built by InitLookup.
    /// </summary>
    public static ImageObject RatingX = Get("rating_x.png");
    public static ImageObject Rating1 = Get("rating_1.png");
    public static ImageObject Rating2 = Get("rating_2.png");
    public static ImageObject Rating3 = Get("rating_3.png");
    public static ImageObject Rating4 = Get("rating_4.png");
    public static ImageObject Rating5 = Get("rating_5.png");
    public static ImageObject RatingComments = Get("rating_comments.png");
    public static ImageObject RatingGood = Get("rating_good.png");
    public static ImageObject RatingBad = Get("rating_bad.png");
    public static ImageObject RatingNeutral = Get("rating_neutral.png");

    /// <summary>
    /// Smaller rating variants with the _S suffix, also placed in the lookup table after the
    /// full-size ones.
    /// </summary>
    public static ImageObject RatingX_S = Get("rating_x_s.png");
    public static ImageObject Rating1_S = Get("rating_1_s.png");
    public static ImageObject Rating2_S = Get("rating_2_s.png");
    public static ImageObject Rating3_S = Get("rating_3_s.png");
    public static ImageObject Rating4_S = Get("rating_4_s.png");
    public static ImageObject Rating5_S = Get("rating_5_s.png");
    public static ImageObject RatingComments_S = Get("rating_comments_s.png");

    /// <summary>
    /// Incomplete, Downloaded2, Requested1, Requested2 and DownloadedIncomplete2 are the overlays
    /// that the Get* helpers further down combine with a base image. They are initialized here,
    /// before any helper can run, because the static initializer finishes before any static method
    /// is called.
    /// </summary>
    public static ImageObject Requested = Get("requested.png");
    public static ImageObject Requested1 = Get("requested1.png");
    public static ImageObject Requested2 = Get("requested2.png");
    public static ImageObject Downloaded = Get("downloaded.png");
    public static ImageObject Downloaded2 = Get("downloaded2.png");
    public static ImageObject DownloadedIncomplete2 = Get("downloaded_incomplete2.png");
    public static ImageObject Incomplete = Get("incomplete3.png");
    public static ImageObject File = Get("file.png");
    public static ImageObject Dot = Get("grey_dot.png");
    public static ImageObject Checked = Get("check.png");
    public static ImageObject Pause = Get("pause.png");
    public static ImageObject PauseSmall = Get("pause_small.png");
    public static ImageObject Preferences = Get("preferences.png");
    public static ImageObject Delete = Get("delete2.png");
    public static ImageObject Scroll = Get("scroll.png");
    public static ImageObject Home = Get("home.png");
    public static ImageObject ScrollAdd = Get("scroll_add.png");
    public static ImageObject ScrollRemove = Get("scroll_remove.png");
    public static ImageObject CategoryImport = Get("category_import.png");
    public static ImageObject CategoryExport = Get("category_export.png");
    public static ImageObject ScrollRefresh = Get("scroll_refresh.png");
    public static ImageObject ScrollRun = Get("scroll_run.png");
    public static ImageObject DiskBlue = Get("disk_blue.png");
    public static ImageObject Check = Get("check2.png");
    public static ImageObject Folder = Get("folder.png");
    public static ImageObject ArrowLeftGreen24 = Get("arrow_left_green_24x24.png");
    public static ImageObject ArrowRightGreen24 = Get("arrow_right_green_24x24.png");
    public static ImageObject Documents = Get("documents.png");
    public static ImageObject MagicWand = Get("magic-wand2.png");
    public static ImageObject MediaPlay = Get("media_play.png");
    public static ImageObject MediaPause = Get("media_pause.png");
    public static ImageObject QuestionAnswer = Get("question_and_answer.png");
    public static ImageObject DocumentDelete = Get("document_delete.png");
    public static ImageObject FolderDocument = Get("folder_document.png");
    public static ImageObject HelpEarth = Get("help_earth.png");
    public static ImageObject Window = Get("window.png");
    public static ImageObject Progress = Get("progress.gif");
    public static ImageObject ArrowUpGreen = Get("arrow_up_green.png");
    public static ImageObject ArrowDownGreen = Get("arrow_down_green.png");
    public static ImageObject FolderInto = Get("folder_into.png");
    public static ImageObject Bookmark = Get("bookmark.png");
    public static ImageObject Edit = Get("edit.png");
    public static ImageObject Copy = Get("copy.png");
    public static ImageObject Add = Get("add.png");
    public static ImageObject Notebook = Get("notebook.png");
    public static ImageObject GearWarning = Get("gear_warning.png");
    public static ImageObject Text = Get("text.png");
    public static ImageObject History = Get("history.png");
    public static ImageObject FolderUp = Get("folder_up.png");
    public static ImageObject FolderNew = Get("folder_new.png");
    public static ImageObject FolderEdit = Get("folder_edit.png");
    public static ImageObject Freezone = Get("freezone.png");
    public static ImageObject Warning = Get("warning.png");

    public static ImageObject BulletRed = Get("bullet_red.png");
    public static ImageObject BulletGreen = Get("bullet_green.png");
    public static ImageObject BulletBlue = Get("bullet_blue.png");
    public static ImageObject BulletYellow = Get("bullet_yellow.png");
    public static ImageObject HybridFree = Get("hybrid_free.png");
    public static ImageObject HybridHighspeed = Get("hybrid_highspeed.png");
    public static ImageObject Computer = Get("mycomputer.png");
    public static ImageObject Import = Get("import1.png");
    public static ImageObject Harddisk = Get("harddisk.png");
    public static ImageObject Gear = Get("gear.png");
    public static ImageObject DocumentInto = Get("document_into.png");
    public static ImageObject About = Get("about.png");
    public static ImageObject BookmarkAdd = Get("bookmark_add.png");
    public static ImageObject Working = Get("working.png");
    /// <summary>
    /// Overlay used by GetUpload.
    /// </summary>
    public static ImageObject UploadOverlay = Get("up.png");
    public static ImageObject InvisibleIconSpacer = Get("invisible_icon_spacer.png");

    /// <summary>
    /// Player buttons come in three forms each: the plain file, the _white file as Normal and the
    /// _red file as Active.
    /// </summary>
    public static ImageObject ControlPlay = Get("control_play.png");
    public static ImageObject ControlPlayNormal = Get("control_play_white.png");
    public static ImageObject ControlPlayActive = Get("control_play_red.png");
    public static ImageObject ControlPause = Get("control_pause.png");
    public static ImageObject ControlPauseNormal = Get("control_pause_white.png");
    public static ImageObject ControlPauseActive = Get("control_pause_red.png");
    public static ImageObject ControlStop = Get("control_stop.png");
    public static ImageObject ControlStopNormal = Get("control_stop_white.png");
    public static ImageObject ControlStopActive = Get("control_stop_red.png");
    public static ImageObject ControlPrevious = Get("control_previous.png");
    public static ImageObject ControlPreviousNormal = Get("control_previous_white.png");
    public static ImageObject ControlPreviousActive = Get("control_previous_red.png");
    /// <summary>
    /// Disabled states reuse the plain image object. This line must stay below ControlPrevious,
    /// since a static field read before its own initializer has run is still null.
    /// </summary>
    public static ImageObject ControlPreviousDisabled = ControlPrevious;
    public static ImageObject ControlNext = Get("control_next.png");
    public static ImageObject ControlNextNormal = Get("control_next_white.png");
    public static ImageObject ControlNextActive = Get("control_next_red.png");
    public static ImageObject ControlNextDisabled = ControlNext;

    /// <summary>
    /// Alias of Background2: the same object, with no second Get call.
    /// </summary>
    public static ImageObject PlayerBackground = Background2;

    public static ImageObject Sound = Get("sound.png");
    public static ImageObject SoundLow = Get("sound_low.png");
    public static ImageObject SoundNone = Get("sound_none.png");
    public static ImageObject SoundMute = Get("sound_mute.png");

    /// <summary>
    /// Left, middle, right and arrow pieces for table-layer buttons and progress bars; Waiting0 to
    /// Waiting9 form a numbered ten-image sequence.
    /// </summary>
    public static ImageObject TableLayerButtonLeft = Get("table_layer_button_left.png");
    public static ImageObject TableLayerButtonMiddle = Get("table_layer_button_middle.png");
    public static ImageObject TableLayerButtonRight = Get("table_layer_button_right.png");
    public static ImageObject TableLayerButtonArrow = Get("table_layer_button_arrow.png");
    public static ImageObject TableLayerProgressLeft = Get("table_layer_progress_left.png");
    public static ImageObject TableLayerProgressLeftRunning = Get("table_layer_progress_left_running.png");
    public static ImageObject TableLayerProgressLeftWaiting = Get("table_layer_progress_left_waiting.png");
    public static ImageObject TableLayerProgressMiddle = Get("table_layer_progress_middle.png");
    public static ImageObject TableLayerProgressRight = Get("table_layer_progress_right.png");
    public static ImageObject TableLayerProgressRunning = Get("table_layer_progress_running.png");
    public static ImageObject TableLayerProgressRunningEnd = Get("table_layer_progress_running_end.png");
    public static ImageObject TableLayerProgressWaiting0 = Get("table_layer_progress_waiting_0.png");
    public static ImageObject TableLayerProgressWaiting1 = Get("table_layer_progress_waiting_1.png");
    public static ImageObject TableLayerProgressWaiting2 = Get("table_layer_progress_waiting_2.png");
    public static ImageObject TableLayerProgressWaiting3 = Get("table_layer_progress_waiting_3.png");
    public static ImageObject TableLayerProgressWaiting4 = Get("table_layer_progress_waiting_4.png");
    public static ImageObject TableLayerProgressWaiting5 = Get("table_layer_progress_waiting_5.png");
    public static ImageObject TableLayerProgressWaiting6 = Get("table_layer_progress_waiting_6.png");
    public static ImageObject TableLayerProgressWaiting7 = Get("table_layer_progress_waiting_7.png");
    public static ImageObject TableLayerProgressWaiting8 = Get("table_layer_progress_waiting_8.png");
    public static ImageObject TableLayerProgressWaiting9 = Get("table_layer_progress_waiting_9.png");

    public static ImageObject FormBlue_32x32 = Get("32_form_blue.png");
    public static ImageObject Window_32x32 = Get("32_window.png");
    public static ImageObject Identity_32x32 = Get("32_identity.png");
    public static ImageObject ToggleLog_32x32 = Get("32_toggle_log.png");
    public static ImageObject MailGeneric_32x32 = Get("32_mail_generic.png");
    public static ImageObject Browser_32x32 = Get("32_browser.png");
    public static ImageObject Warning_32x32 = Get("32_warning.png");

    /// <summary>
    /// Bin* images read files prefixed nw_b_. All of them, including the language variants, appear
    /// in the lookup table, but in a different order from this declaration order, so the table
    /// order fixes their XImage indices.
    /// </summary>
    public static ImageObject BinOther = Get("nw_b_other.png");
    public static ImageObject BinBooks = Get("nw_b_books.png");
    public static ImageObject BinEroticImages = Get("nw_b_xxximages.png");
    public static ImageObject BinEroticVideos = Get("nw_b_xxxmovies.png");
    public static ImageObject BinGames = Get("nw_b_games.png");
    public static ImageObject BinMusic = Get("nw_b_music.png");
    public static ImageObject BinSoftware = Get("nw_b_software.png");
    public static ImageObject BinVideo = Get("nw_b_movies.png");
    public static ImageObject BinEnglish = Get("nw_b_english.png");
    public static ImageObject BinGerman = Get("nw_b_german.png");
    public static ImageObject BinFrench = Get("nw_b_french.png");
    public static ImageObject BinDutch = Get("nw_b_dutch.png");
    public static ImageObject BinItalian = Get("nw_b_italian.png");
    public static ImageObject BinSpanish = Get("nw_b_spanish.png");

    /// <summary>
    /// From here on, fields give task-specific names to images declared above. Each one shares the
    /// referenced object, so disposing or changing one affects every alias, and each must be
    /// declared below its target.
    /// </summary>
    public static ImageObject SubscribeNewsgroups = ScrollAdd;

    public static ImageObject ImageSlideshow = Image;

    public static ImageObject SelectSeries = Preferences;
    public static ImageObject SelectAll = Check;

    public static ImageObject DownloadWizard = MagicWand;
    public static ImageObject Download = DiskBlue;
    public static ImageObject Preview = MediaPlay;
    public static ImageObject Rename = Edit;

    public static ImageObject New = Add;

    public static ImageObject Settings = Gear;
    public static ImageObject ManageNewsgroups = ScrollAdd;

    public static ImageObject Upload = Freezone;
    public static ImageObject MyUploads = FolderEdit;
    public static ImageObject NewUpload = FolderNew;

    public static ImageObject AdminDelete = Delete;

    /// <summary>
    /// Tab pieces for the Sel, Over and norm states; each state has left, middle, right and close
    /// images.
    /// </summary>
    public static ImageObject TabSelLeft = Get("tab_sel_left.png");
    public static ImageObject TabSelMiddle = Get("tab_sel_middle.png");
    public static ImageObject TabSelRight = Get("tab_sel_right.png");

    public static ImageObject TabOverLeft = Get("tab_over_left.png");
    public static ImageObject TabOverMiddle = Get("tab_over_middle.png");
    public static ImageObject TabOverRight = Get("tab_over_right.png");

    public static ImageObject TabLeft = Get("tab_norm_left.png");
    public static ImageObject TabMiddle = Get("tab_norm_middle.png");
    public static ImageObject TabRight = Get("tab_norm_right.png");

    public static ImageObject TabNormClose = Get("tab_norm_close.png");
    public static ImageObject TabOverClose = Get("tab_over_close.png");
    public static ImageObject TabSelClose = Get("tab_sel_close.png");

    public static ImageObject TabBackground = Get("tab_background.png");

    public static ImageObject ArrowLeftGreen = Get("arrow_left_green.png");
    public static ImageObject ArrowRightGreen = Get("arrow_right_green.png");

    /// <summary>
    /// The only .bmp resource (Progress is a .gif); Get passes the name unchanged, so the extension
    /// is part of the name.
    /// </summary>
    public static ImageObject IconClosePanel = Get("icon_close_panel.bmp");

    /// <summary>
    /// Each call builds a new ImageObject from the resource name, so calling Get twice with one
    /// name yields two distinct objects; reuse the static fields to share one.
    /// </summary>
    public static ImageObject Get(string name)
    {
        return new ImageObject(name);
    }

    /// <summary>
    /// Each overlay helper passes the base image and one fixed overlay to
    /// GraphicsUtil.CombineImages and returns its result; Get(XImage) picks which helper applies.
    /// </summary>
    public static Image GetIncomplete(Image img)
    {
        return GraphicsUtil.CombineImages(img, Incomplete);
    }
    public static Image GetDownloaded(Image img)
    {
        return GraphicsUtil.CombineImages(img, Downloaded2);
    }
    public static Image GetRequested(Image img)
    {
        return GraphicsUtil.CombineImages(img, Requested2);
    }
    public static Image GetRequestedBig(Image img)
    {
        return GraphicsUtil.CombineImages(img, Requested1);
    }
    /// <summary>
    /// Returns ArrowRefreshSmall as the whole result, with no combining step, so the result does
    /// not depend on img.
    /// </summary>
    public static Image GetWorking(Image img)
    {
        return ArrowRefreshSmall;
    }
    public static Image GetDownloadedIncomplete(Image img)
    {
        return GraphicsUtil.CombineImages(img, DownloadedIncomplete2);
    }
    public static Image GetUpload(Image img)
    {
        return GraphicsUtil.CombineImages(img, UploadOverlay);
    }

    /// <summary>
    /// Indexed by the integer value of an XImage. It is null until InitLookup runs and holds the
    /// references taken at that moment, so a later reassignment of a public field is not seen here.
    /// </summary>
    private static ImageObject[] XImageLookup = null;

    public static void InitLookup()
    {
        // Entry order is the XImage numbering: slot 0 is null, CheckboxOn is 1, Folder is 2, and
        // so on up to BinDutch at 62, giving 63 slots. Inserting or moving an entry shifts every
        // later index.
        XImageLookup = new ImageObject[]{
            null,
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
			BinDutch
		};
    }

    /// <summary>
    /// Resolves an XImage in two stages: a direct table hit, or a base image plus one status
    /// overlay.
    /// </summary>
    public static Image Get(XImage image)
    {
        int i = (int)image;
        // Values 0 to 62 return straight from the table, so 0 yields null. The flag checks below
        // are reached only for negative values or values of 63 and above.
        if (i >= 0 && i < XImageLookup.Length)
            return XImageLookup[i];
        // Flags are tested in this fixed order and only the first match applies, so a value with
        // several status bits gets one overlay. image & 255 keeps the low byte as the base index
        // and the recursive call resolves it; for example, a low byte of 5 gives Movie, which
        // GetIncomplete then combines with Incomplete.
        if (((int)image & (int)XImage.StatusIncomplete) != 0) return GetIncomplete(Get(image & (XImage)255));
        if (((int)image & (int)XImage.Downloaded) != 0) return GetDownloaded(Get(image & (XImage)255));
        if (((int)image & (int)XImage.Requested) != 0) return GetRequested(Get(image & (XImage)255));
        if (((int)image & (int)XImage.StatusWorking) != 0) return GetWorking(Get(image & (XImage)255));
        if (((int)image & (int)XImage.StatusDownloadingIncomplete) != 0) return GetDownloadedIncomplete(Get(image & (XImage)255));
        if (((int)image & (int)XImage.Upload) != 0) return GetUpload(Get(image & (XImage)255));
        // Reached when the value is outside the table and has none of the six tested status bits.
        return null;
    }
}
