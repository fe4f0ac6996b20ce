/*
 * Keeps every setting as a string under a string key in one in-memory map, guarded by a lock on
 * the single instance, and turns the strings into typed values on each read. Init hands the
 * instance to SerializeUtil.Load and Save hands it to SerializeUtil.Save; Serialize and
 * Deserialize define the stored form. Save fires ConfigChanged so subscribers reread. Setters
 * change only memory, so a change is written to the file only when Save runs. Lists such as folder
 * targets and scheduler actions are packed into one value as newline-separated lines of
 * tab-separated fields, and the proxy settings are cached in a ProxyConfig object that Init
 * resets.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using NntpApp.nntp.autodl;
using NntpApp.nntp.proxy;
using NntpApp.nntp.scheduler;
using NntpApp.util;

namespace NntpApp.nntp {
	/// <summary>
	/// The user's settings: named values kept in the file config.dat in the configuration folder
	/// (Program.CfgPath), read by Init at the start and written by Save. Values not set give the
	/// defaults the getters name.
	/// </summary>
	public class AppConfig : SerializeObject {
		#region constants
		public const string FileName = "config.dat";

		/// <summary>
		/// Public keys that other code passes directly to GetInt, GetBool, Set and the like; the
		/// private keys below are used only through this class's named accessors.
		/// </summary>
		public const string KeyMediaPlayerLoc_X = "MediaPlayer.x";
		public const string KeyMediaPlayerLoc_Y = "MediaPlayer.y";
		public const string KeyMediaPlayerLoc_W = "MediaPlayer.width";
		public const string KeyMediaPlayerLoc_H = "MediaPlayer.height";
		public const string CONFIRM_DELETE_THUMBNAIL = "ConfirmDeleteThumbnail";
		public const string NNTP_SPEEDLIMIT_ENABLED = "SpeedLimitEnabled";
		public const string NNTP_SPEEDLIMIT_VALUE = "SpeedLimitValue";
		public const string NNTP_SPEEDLIMIT_UNIT = "SpeedLimitUnit";

		/// <summary>
		/// What the account check learnt of the account; until it says otherwise an account counts
		/// as a trial account.
		/// </summary>
		public const string KeyAccountTrial = "Account.Trial";
		/// <summary>
		/// SetLogin clears each of these account keys when the login changes, so the getters fall
		/// back to their defaults: true for trial, false or empty for the others.
		/// </summary>
		public const string KeyAccountTrialExpired = "Account.TrialExpired";
		public const string KeyAccountExtra = "Account.Extra";
		public const string KeyAccountFlatrate = "Account.Flatrate";
		public const string KeyAccountMode = "Account.Mode";

		private const string KeyLogin = "Login";
		private const string KeyPassword = "Password";
		private const string KeyLanguage = "Language";
		private const string KeyDownloadFolder = "DownloadFolder";
		private const string KeyFolderTargets = "FolderTargets";
		private const string KeySchedulerActions = "SchedulerActions";
		private const string KeyChatKnownUsers = "Chat.KnownUsers";
		#endregion

		#region variables
		/// <summary>
		/// The single instance, since the constructor is private; reads and writes of values lock
		/// this instance.
		/// </summary>
		public static readonly AppConfig Instance = new AppConfig();

		/// <summary>
		/// Every setting as text: numbers in the invariant culture, and booleans as
		/// Boolean.TrueString or Boolean.FalseString.
		/// </summary>
		private Map<string, string> values = new Map<string, string>();
		/// <summary>
		/// The cache built by the ProxyConfig property; it is null until the first read and again
		/// after Init.
		/// </summary>
		private ProxyConfig proxyConfig;
		#endregion

		private AppConfig() {
		}

		#region load and save
		/// <summary>
		/// Reads the settings from the configuration folder.
		/// </summary>
		public void Init() {
			// Loading under the same lock as the getters keeps readers from seeing a half-filled
			// map.
			lock (this) {
				SerializeUtil.Load(this, GetFile(), true);
				// Dropping the cache makes the next ProxyConfig read take the newly loaded proxy
				// values.
				proxyConfig = null;
			}
			AppLog.Log("AppConfig loaded from " + GetFile() + ": " + values.Count + " values");
		}

		/// <summary>
		/// Writes the settings to the configuration folder; the open screens then take them up.
		/// </summary>
		public void Save() {
			try {
				lock (this) {
					// Creates the configuration folder if it is missing so the file can be
					// written; an existing folder is left as it is.
					Directory.CreateDirectory(Program.CfgPath);
					SerializeUtil.Save(this, GetFile(), true);
				}
			} catch (Exception ex) {
				// A failed write is only logged; the in-memory values stay, and ConfigChanged
				// below is still fired.
				AppLog.Log("AppConfig.Save", ex);
			}
			AppEvents.FireConfigChanged();
		}

		private static string GetFile() {
			return Path.Combine(Program.CfgPath, FileName);
		}
		#endregion

		#region values
		public string GetString(string key) {
			return GetString(key, null);
		}

		public string GetString(string key, string defaultValue) {
			lock (this) {
				string value;
				// A key that is not set gives defaultValue, so the one-argument GetString returns
				// null for it.
				return values.TryGetValue(key, out value) ? value : defaultValue;
			}
		}

		public int GetInt(string key, int defaultValue) {
			int result;
			string value = GetString(key);
			// Parses with the invariant culture, the same culture Set writes numbers in; a missing
			// value or an unparsable one such as "12a" gives defaultValue.
			return value != null && Int32.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		public bool GetBool(string key, bool defaultValue) {
			string value = GetString(key);
			// Only the exact text "True" counts as true; any other stored text, even "true", gives
			// false, and only a missing key gives defaultValue.
			return value == null ? defaultValue : value == Boolean.TrueString;
		}

		/// <summary>
		/// Sets a value (as text, numbers invariant); null removes it.
		/// </summary>
		public void Set(string key, object value) {
			// Convert.ToString with the invariant culture stores 1.5 as "1.5" in every culture,
			// which is what GetInt expects. Removing the key lets the getters return their
			// defaults again.
			lock (this) {
				if (value == null)
					values.Remove(key);
				else
					values[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
			}
		}

		public void SetBool(string key, bool value) {
			Set(key, value ? Boolean.TrueString : Boolean.FalseString);
		}
		#endregion

		#region account
		public string GetLogin() {
			return GetString(KeyLogin, "");
		}

		public string GetPassword() {
			return GetString(KeyPassword, "");
		}

		/// <summary>
		/// A new account is unknown to the account check, so what was learnt of the old one is
		/// dropped.
		/// </summary>
		public void SetLogin(string login) {
			// The new login is compared with the stored one. Setting the same login again keeps
			// the account facts; a different login clears them, so IsTrialAccount is true again
			// until the account check stores new values. The password is kept unless the
			// two-argument overload is used.
			if (login != GetLogin()) {
				Set(KeyAccountTrial, null);
				Set(KeyAccountTrialExpired, null);
				Set(KeyAccountExtra, null);
				Set(KeyAccountFlatrate, null);
				Set(KeyAccountMode, null);
			}
			Set(KeyLogin, login);
		}

		public void SetLogin(string login, string password) {
			SetLogin(login);
			Set(KeyPassword, password);
		}

		public bool IsAccountConfigured {
			// An empty or missing login counts as no account.
			get { return StringUtil.IsNotEmpty(GetLogin()); }
		}

		public bool IsTrialAccount {
			get { return GetBool(KeyAccountTrial, true); }
		}

		public bool IsTrialExpired() {
			return GetBool(KeyAccountTrialExpired, false);
		}

		public bool IsExtraAccount() {
			return GetBool(KeyAccountExtra, false);
		}

		/// <summary>
		/// The rights of the account (see Program.SetAdminPermissions).
		/// </summary>
		public string GetMode() {
			return GetString(KeyAccountMode, "");
		}

		/// <summary>
		/// Whether the account has the flat rate.
		/// </summary>
		public bool GetFlatrateEnabled() {
			return GetBool(KeyAccountFlatrate, false);
		}

		/// <summary>
		/// Whether the flat rate is switched on; only an account that has it can have it on.
		/// </summary>
		public bool GetFlatrateActivated() {
			// A stored FlatrateActivated of True counts only while the account flag is on; if the
			// account loses the flat rate, this returns false while the stored flag stays
			// unchanged.
			return GetFlatrateEnabled() && GetBool("FlatrateActivated", false);
		}

		public bool GetFlatrateOptional() {
			return GetBool("FlatrateOptional", false);
		}

		public void SetFlatrateOptional(bool value) {
			SetBool("FlatrateOptional", value);
		}

		public string PublicKey {
			get { return GetString("PublicKey"); }
			set { Set("PublicKey", value); }
		}

		/// <summary>
		/// Adds the account's login to an address of the provider's member pages.
		/// </summary>
		public string AppendWebsiteAuthParameters(string url) {
			if (!IsAccountConfigured)
				return url;
			// A url without '?' gets "?login=" and one that already has a query gets "&login=";
			// the login is URL-encoded as UTF-8.
			return url + (url.IndexOf('?') == -1 ? "?" : "&") + "login=" + URLEncoding.Encode(GetLogin(), Encoding.UTF8);
		}
		#endregion

		#region language and window
		public string GetLanguage() {
			return GetString(KeyLanguage);
		}

		public void SetLanguage(string language) {
			Set(KeyLanguage, language);
		}

		public bool GetWindowMaximized() { return GetBool("WindowMaximized", false); }
		public void SetWindowMaximized(bool value) { SetBool("WindowMaximized", value); }
		public bool GetMinimizeTray() { return GetBool("MinimizeTray", false); }
		public void SetMinimizeTray(bool value) { SetBool("MinimizeTray", value); }
		public bool GetConfirmExit() { return GetBool("ConfirmExit", true); }
		public void SetConfirmExit(bool value) { SetBool("ConfirmExit", value); }
		public bool GetImageFullscreen() { return GetBool("ImageFullscreen", false); }
		public void SetImageFullscreen(bool value) { SetBool("ImageFullscreen", value); }
		public bool GetFilterErotic() { return GetBool("FilterErotic", true); }
		public void SetFilterErotic(bool value) { SetBool("FilterErotic", value); }
		public bool IsFilterInfoSeen() { return GetBool("FilterInfoSeen", false); }
		public void SetFilterInfoSeen(bool value) { SetBool("FilterInfoSeen", value); }
		public bool GetShowVisitedGarnefens() { return GetBool("ShowVisitedGarnefens", true); }
		public void SetShowVisitedGarnefens(bool value) { SetBool("ShowVisitedGarnefens", value); }
		public bool GetShowThumbnailSizeInfo() { return GetBool("ShowThumbnailSizeInfo", true); }
		public void SetShowThumbnailSizeInfo(bool value) { SetBool("ShowThumbnailSizeInfo", value); }
		public int GetThumbnailsPerPage() { return GetInt("ThumbnailsPerPage", 20); }
		public void SetThumbnailsPerPage(int value) { Set("ThumbnailsPerPage", value); }
		public int GetThumbnailsPerPageWeb() { return GetInt("ThumbnailsPerPageWeb", 20); }
		public void SetThumbnailsPerPageWeb(int value) { Set("ThumbnailsPerPageWeb", value); }

		/// <summary>
		/// Milliseconds each image of a slideshow is shown.
		/// </summary>
		public int GetSlideshowWaitTime() { return GetInt("SlideshowWaitTime", 5000); }
		public void SetSlideshowWaitTime(int value) { Set("SlideshowWaitTime", value); }
		public bool GetInstallBetaVersions() { return GetBool("InstallBetaVersions", false); }
		public void SetInstallBetaVersions(bool value) { SetBool("InstallBetaVersions", value); }
		public int GetAudioPlayerVolume() { return GetInt("AudioPlayerVolume", 50); }
		public void SetAudioPlayerVolume(int value) { Set("AudioPlayerVolume", value); }

		public string GetWebNewsgroupView(Newsgroup newsgroup) {
			return GetString("WebView." + newsgroup.Name);
		}

		public void SetWebNewsgroupView(Newsgroup newsgroup, string view) {
			Set("WebView." + newsgroup.Name, view);
		}

		public DateTime GetLastBookmarkCheck() {
			long ticks;
			// Stored as DateTime ticks; a missing or unparsable value gives DateTime.MinValue, so
			// the last check counts as never.
			return Int64.TryParse(GetString("LastBookmarkCheck"), out ticks) ? new DateTime(ticks) : DateTime.MinValue;
		}

		public void SetLastBookmarkCheck() {
			// Local-time ticks, which Set writes as an invariant-culture number.
			Set("LastBookmarkCheck", DateTime.Now.Ticks);
		}
		#endregion

		#region download
		/// <summary>
		/// The download folder; a folder "Downloads" in the configuration folder when none is set.
		/// </summary>
		public string GetDownloadFolder() {
			string folder = GetString(KeyDownloadFolder);
			// A setting that is empty counts the same as one that is missing.
			if (StringUtil.IsEmpty(folder))
				folder = Path.Combine(Program.CfgPath, "Downloads");
			return folder;
		}

		public void SetDownloadFolder(string folder) {
			Set(KeyDownloadFolder, folder);
			// Subscribers are told right away, before any Save writes the change to the file.
			AppEvents.FireDownloadFolderChanged(DownloadFolderMessage.DownloadFolderChanged);
		}

		/// <summary>
		/// The folder for files of a newsgroup: in a subfolder named after the group when that is
		/// switched on. A category of the group with a folder of its own (the additional folder
		/// settings) gives the folder and the subfolder switches instead.
		/// </summary>
		public string GetDownloadFolder(string newsgroup) {
			// Example: if group g is in a user category C whose DownloadFolder.Type.C is a path P,
			// the folder is P. If DownloadFolder.Newsgroup.C is True, a subfolder made from g by
			// FixDownloadFilename is added. With no such category, the general download folder and
			// the DownloadFolderNewsgroup switch are used instead, and an empty group name never
			// adds a subfolder.
			string category = GetFolderCategory(newsgroup);
			string folder = category != null ? GetDownloadFolderType(category) : GetDownloadFolder();
			if ((category != null ? GetDownloadFolderNewsgroupType(category) : GetDownloadFolderNewsgroup()) && StringUtil.IsNotEmpty(newsgroup))
				folder = Path.Combine(folder, FileNameUtil.FixDownloadFilename(newsgroup));
			return folder;
		}

		/// <summary>The user category of the group that has a download folder of its own, else null.</summary>
		private string GetFolderCategory(string newsgroup) {
			// Find returns the first match in CategoriesFiltered order, so a group in two
			// categories with folders takes the first one's folder. A category whose folder
			// setting is empty is skipped.
			NewsgroupList.Category category = NewsgroupList.Subscribed.CategoriesFiltered.Find(
				c => c.Newsgroups.Contains(newsgroup) && StringUtil.IsNotEmpty(GetDownloadFolderType(c.Name)));
			return category == null ? null : category.Name;
		}

		/// <summary>
		/// The folder for an article of a thread: below the newsgroup's folder, in a subfolder
		/// named after the thread when that is switched on.
		/// </summary>
		public string GetDownloadFolder(Article article, string newsgroup, string threadTitle) {
			string folder = GetDownloadFolder(newsgroup);
			// The category is looked up again so that the thread switch comes from the same
			// category that chose the newsgroup folder.
			string category = GetFolderCategory(newsgroup);
			if ((category != null ? GetDownloadFolderGarnefenType(category) : GetDownloadFolderGarnefen()) && StringUtil.IsNotEmpty(threadTitle))
				folder = Path.Combine(folder, FileNameUtil.FixDownloadFilename(threadTitle));
			return folder;
		}

		public bool GetDownloadFolderNewsgroup() { return GetBool("DownloadFolderNewsgroup", false); }
		public void SetDownloadFolderNewsgroup(bool value) { SetBool("DownloadFolderNewsgroup", value); }
		public bool GetDownloadFolderGarnefen() { return GetBool("DownloadFolderGarnefen", false); }
		public void SetDownloadFolderGarnefen(bool value) { SetBool("DownloadFolderGarnefen", value); }

		/// <summary>
		/// Per-category keys are built from the category's name; for example, category C uses
		/// DownloadFolder.Type.C.
		/// </summary>
		public string GetDownloadFolderType(string category) { return GetString("DownloadFolder.Type." + category, ""); }
		public void SetDownloadFolderType(string category, string folder) { Set("DownloadFolder.Type." + category, folder); }
		public bool GetDownloadFolderNewsgroupType(string category) { return GetBool("DownloadFolder.Newsgroup." + category, false); }
		public void SetDownloadFolderNewsgroupType(string category, bool value) { SetBool("DownloadFolder.Newsgroup." + category, value); }
		public bool GetDownloadFolderGarnefenType(string category) { return GetBool("DownloadFolder.Garnefen." + category, false); }
		public void SetDownloadFolderGarnefenType(string category, bool value) { SetBool("DownloadFolder.Garnefen." + category, value); }

		/// <summary>
		/// The named folders downloads can be sent to (a new list each call).
		/// </summary>
		public List<FolderTarget> GetFolderTargets() {
			List<FolderTarget> targets = new List<FolderTarget>();
			foreach (string line in GetLines(KeyFolderTargets)) {
				// Each line is name TAB path. A line that does not split into exactly two parts,
				// as when a name or path holds a tab, is skipped. Names and paths must not hold a
				// newline, since GetLines splits on it.
				string[] parts = line.Split('\t');
				if (parts.Length == 2) {
					FolderTarget target = new FolderTarget();
					target.Name = parts[0];
					target.Path = parts[1];
					targets.Add(target);
				}
			}
			return targets;
		}

		public void SetFolderTargets(List<FolderTarget> targets) {
			List<string> lines = new List<string>();
			foreach (FolderTarget target in targets)
				lines.Add(target.Name + "\t" + target.Path);
			SetLines(KeyFolderTargets, lines);
		}

		public bool GetAutoDLUnrar() { return GetBool("AutoDLUnrar", true); }
		public void SetAutoDLUnrar(bool value) { SetBool("AutoDLUnrar", value); }
		public bool GetUseRecycleBin() { return GetBool("UseRecycleBin", true); }
		public void SetUseRecycleBin(bool value) { SetBool("UseRecycleBin", value); }
		/// <summary>
		/// Stored as the enum's int value, with ShutdownMode.Exit as the default.
		/// </summary>
		public ShutdownMode GetShutdownMode() { return (ShutdownMode)GetInt("ShutdownMode", (int)ShutdownMode.Exit); }
		public void SetShutdownMode(ShutdownMode mode) { Set("ShutdownMode", (int)mode); }
		#endregion

		#region connection
		public int GetNntpConnections() { return GetInt("NntpConnections", 5); }
		public void SetNntpConnections(int value) { Set("NntpConnections", value); }
		/// <summary>
		/// The default port is the one NewsServerList.GetMappedServer returns; a stored NntpPort
		/// overrides it.
		/// </summary>
		public int GetNntpPort() { string name; int port; NewsServerList.GetMappedServer(out name, out port); return GetInt("NntpPort", port); }
		public void SetNntpPort(int value) { Set("NntpPort", value); }
		public bool GetEnableSSL() { return GetBool("EnableSSL", false); }
		public void SetEnableSSL(bool value) { SetBool("EnableSSL", value); }

		/// <summary>
		/// The speed of the user's line in kbit/s (0 unknown).
		/// </summary>
		public int GetConnectionSpeed() { return GetInt("ConnectionSpeed", 0); }
		public void SetConnectionSpeed(int value) { Set("ConnectionSpeed", value); }

		public bool GetSpeedLimitEnabled() { return GetBool(NNTP_SPEEDLIMIT_ENABLED, false); }
		public void SetSpeedLimitEnabled(bool value) { SetBool(NNTP_SPEEDLIMIT_ENABLED, value); }
		public int GetSpeedLimitValue() { return GetInt(NNTP_SPEEDLIMIT_VALUE, 0); }
		public void SetSpeedLimitValue(int value) { Set(NNTP_SPEEDLIMIT_VALUE, value); }

		/// <summary>
		/// 0: the limit is in KB/s, 1: in MB/s.
		/// </summary>
		public int GetSpeedLimitUnit() { return GetInt(NNTP_SPEEDLIMIT_UNIT, 0); }
		public void SetSpeedLimitUnit(int value) { Set(NNTP_SPEEDLIMIT_UNIT, value); }

		/// <summary>
		/// Tells the subscribers that the speed settings changed, so they take them up.
		/// </summary>
		public void InitDownloadSpeed() {
			AppEvents.FireConfigChanged();
		}

		public ProxyConfig ProxyConfig {
			get {
				lock (this) {
					// Built once from the stored values, with type 0 and empty texts when nothing
					// is stored. Later calls return the same object, so edits to it are seen by
					// every reader but reach the settings only through SaveProxyConfig.
					if (proxyConfig == null) {
						proxyConfig = new ProxyConfig();
						proxyConfig.ProxyType = (ProxyType)GetInt("Proxy.Type", 0);
						proxyConfig.ProxyServer = GetString("Proxy.Server", "");
						proxyConfig.ProxyPort = GetInt("Proxy.Port", 1080);
						proxyConfig.ProxyLogin = GetString("Proxy.Login", "");
						proxyConfig.ProxyPassword = GetString("Proxy.Password", "");
					}
					return proxyConfig;
				}
			}
		}

		/// <summary>
		/// Takes the changes made to ProxyConfig into the settings (Save writes them).
		/// </summary>
		public void SaveProxyConfig() {
			// Reading the property builds the cache from the stored values if nobody has read it
			// yet; each field is then written back under its own key.
			ProxyConfig config = ProxyConfig;
			Set("Proxy.Type", (int)config.ProxyType);
			Set("Proxy.Server", config.ProxyServer);
			Set("Proxy.Port", config.ProxyPort);
			Set("Proxy.Login", config.ProxyLogin);
			Set("Proxy.Password", config.ProxyPassword);
		}
		#endregion

		#region web server
		public bool GetWebserverEnabled() { return GetBool("Webserver.Enabled", false); }
		public void SetWebserverEnabled(bool value) { SetBool("Webserver.Enabled", value); }

		/// <summary>
		/// Whether other computers may reach the web interface (else only this one).
		/// </summary>
		public bool GetWebserverNetwork() { return GetBool("Webserver.Network", false); }
		public void SetWebserverNetwork(bool value) { SetBool("Webserver.Network", value); }
		public int GetWebserverPort() { return GetInt("Webserver.Port", 8090); }
		public void SetWebserverPort(int value) { Set("Webserver.Port", value); }
		#endregion

		#region chat
		public XColor GetChatColor() {
			int rgb = GetInt("Chat.Color", 0);
			// The lowest byte of the stored int becomes FromArgb's first argument, the next byte
			// the second and the third byte the third. For example, 0x123456 gives 0x56, 0x34,
			// 0x12, and a missing value gives 0, 0, 0.
			return XColor.FromArgb(rgb & 0xff, (rgb >> 8) & 0xff, (rgb >> 16) & 0xff);
		}

		public void SetChatColor(XColor color) { Set("Chat.Color", XColor.EncodeChatColor(color)); }
		public bool GetUseChatColors() { return GetBool("Chat.UseColors", true); }
		public void SetUseChatColors(bool value) { SetBool("Chat.UseColors", value); }
		public bool GetChatTimestamp() { return GetBool("Chat.Timestamp", true); }
		public void SetChatTimestamp(bool value) { SetBool("Chat.Timestamp", value); }
		public bool GetChatShowEnterLeaves() { return GetBool("Chat.ShowEnterLeaves", true); }
		public void SetChatShowEnterLeaves(bool value) { SetBool("Chat.ShowEnterLeaves", value); }
		public bool GetChatShowRenameGarnefen() { return GetBool("Chat.ShowRenameGarnefen", true); }
		public void SetChatShowRenameGarnefen(bool value) { SetBool("Chat.ShowRenameGarnefen", value); }
		public bool GetChatComments() { return GetBool("Chat.Comments", true); }
		public void SetChatComments(bool value) { SetBool("Chat.Comments", value); }
		public bool GetChatRegisterNickname() { return GetBool("Chat.RegisterNickname", false); }
		public void SetChatRegisterNickname(bool value) { SetBool("Chat.RegisterNickname", value); }
		public bool GetChatAdminInvisible() { return GetBool("Chat.AdminInvisible", false); }
		public void SetChatAdminInvisible(bool value) { SetBool("Chat.AdminInvisible", value); }
		public bool GetPrivateMessageSound() { return GetBool("Chat.PrivateMessageSound", true); }
		public void SetPrivateMessageSound(bool value) { SetBool("Chat.PrivateMessageSound", value); }
		public bool GetPrivateMsgMimimized() { return GetBool("Chat.PrivateMsgMinimized", false); }
		public void SetPrivateMsgMinimized(bool value) { SetBool("Chat.PrivateMsgMinimized", value); }
		public bool GetShowCommentsInOtherLanguages() { return GetBool("ShowCommentsInOtherLanguages", false); }
		public void SetShowCommentsInOtherLanguages(bool value) { SetBool("ShowCommentsInOtherLanguages", value); }

		/// <summary>
		/// Remembers a user the private messages were exchanged with.
		/// </summary>
		public void SetChatKnownUser(string user, bool known) {
			// Removing before adding keeps a user at most once in the list and moves a known user
			// to the end; with known set to false the user is only removed.
			List<string> users = new List<string>(GetLines(KeyChatKnownUsers));
			users.Remove(user);
			if (known)
				users.Add(user);
			SetLines(KeyChatKnownUsers, users);
		}
		#endregion

		#region scheduler
		public bool GetSchedulerEnabled() { return GetBool("Scheduler.Enabled", false); }
		public void SetSchedulerEnabled(bool value) { SetBool("Scheduler.Enabled", value); }

		/// <summary>
		/// The scheduler's actions (a new list each call).
		/// </summary>
		public List<SchedulerAction> GetSchedulerActions() {
			List<SchedulerAction> actions = new List<SchedulerAction>();
			foreach (string line in GetLines(KeySchedulerActions)) {
				string[] parts = line.Split('\t');
				int time;
				// Each line is time TAB action TAB enabled. Lines without three fields, or whose
				// time is not an integer, are skipped. Enabled is true only for "True", which is
				// what bool's ToString writes in SetSchedulerActions.
				if (parts.Length == 3 && Int32.TryParse(parts[0], out time)) {
					SchedulerAction action = new SchedulerAction();
					action.Time = time;
					action.Action = parts[1];
					action.Enabled = parts[2] == Boolean.TrueString;
					actions.Add(action);
				}
			}
			return actions;
		}

		public void SetSchedulerActions(List<SchedulerAction> actions) {
			List<string> lines = new List<string>();
			foreach (SchedulerAction action in actions)
				lines.Add(action.Time + "\t" + action.Action + "\t" + action.Enabled);
			SetLines(KeySchedulerActions, lines);
		}
		#endregion

		#region private methods
		private string[] GetLines(string key) {
			string value = GetString(key);
			// Empty entries are dropped, so a stored "" and a missing key both give no lines.
			return value == null ? new string[0] : value.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
		}

		private void SetLines(string key, List<string> lines) {
			// An empty list stores "" rather than removing the key.
			Set(key, String.Join("\n", lines.ToArray()));
		}
		#endregion

		#region SerializeObject
		public void Serialize(BinaryWriter w) {
			// The stored form is the entry count followed by each key and value as BinaryWriter
			// strings; Deserialize must read them in this order.
			w.Write(values.Count);
			foreach (KeyValuePair<string, string> pair in values) {
				w.Write(pair.Key);
				w.Write(pair.Value);
			}
		}

		public void Deserialize(BinaryReader r, int version) {
			// Clearing first makes the loaded file replace the current settings instead of merging
			// into them; a key repeated in the file keeps its last value.
			values.Clear();
			int count = r.ReadInt32();
			for (int i = 0; i < count; i++) {
				string key = r.ReadString();
				values[key] = r.ReadString();
			}
		}

		public int SerializeVersion() {
			return 1;
		}

		public void SerializeClear() {
			values.Clear();
		}
		#endregion
	}
}
