using System;
using System.IO;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.util;

namespace NntpApp {
	/// <summary>
	/// The hooks of one edition of the program: its forms, tabs and menus, its settings and its
	/// start and end. AppSpecificZalraDor fills them in; Instance is set once at the start.
	/// </summary>
	public abstract class AppSpecific {
		#region variables
		public static AppSpecific Instance;

		/// <summary>
		/// Raised when the user asks for a feature this account or edition does not have.
		/// </summary>
		public event DisabledFeatureRequestedHandler DisabledFeatureRequested;

		private static readonly string[] languageChoices = new string[] { "de", "en", "fr", "es" };
		#endregion

		#region start and end
		/// <summary>
		/// Default settings before anything is read; the base keeps the built-in ones.
		/// </summary>
		public virtual void SetDefaultSettings(string cmdline) {
		}

		/// <summary>
		/// Sets up the partner the program is shipped by: the partner file partner.cfg beside the
		/// program (partner ID, type, language) gives Settings.PartnerID and PartnerType, read as
		/// the first commit's start does (AppEventsWindows.InitSetupConfig, which also marks the
		/// program started).
		/// </summary>
		public virtual void InitPartner() {
			AppEventsWindows.InitSetupConfig(null);
		}

		/// <summary>
		/// Loads the user's settings from the configuration folder. The language saved there wins;
		/// on the first start the language chosen so far (command line, partner file or English)
		/// is saved.
		/// </summary>
		public virtual void InitConfig() {
			Directory.CreateDirectory(Program.CfgPath);
			AppConfig.Instance.Init();

			string lang = AppConfig.Instance.GetLanguage();
			AppLog.Trace("lang", "InitConfig - lang read from config: " + lang);
			if (StringUtil.IsEmpty(lang)) {
				AppConfig.Instance.SetLanguage(Settings.Language);
				AppConfig.Instance.Save();
			} else {
				Settings.InitLanguage(lang);
			}
		}

		/// <summary>
		/// Hands the command line to a running program. True when another instance runs, so this
		/// one ends; otherwise this one becomes the single instance and listens for others.
		/// </summary>
		public virtual bool InitAppController(string cmdline) {
			Program.ProcessCommandLine(cmdline);

			if (ZalraDorController.Instance.IsOtherInstanceRunning() || !Program.CreateMutex()) {
				AppLog.Log("Another instance is running, exit");
				return true;
			}
			ZalraDorController.Instance.StartServer();
			return false;
		}

		/// <summary>
		/// Points the service client at the servers of the settings and queues the start of the
		/// download folder's watcher.
		/// </summary>
		public virtual void InitNntpCore() {
			AppEvents.GetRpcServerForType = UrlMapping.GetRpcServerForType;
			AppEvents.AddInitFunctions(new System.Threading.ThreadStart[] { DownloadFolderWatcher.Initialize });
		}

		/// <summary>
		/// Starts the core and runs the init functions; the window comes after.
		/// </summary>
		public virtual void Init() {
			ProgramUtil.Try(
				InitNntpCore,
				InitColors,
				SetImages,
				delegate {
					AppEvents.Init();
				}
			);
		}

		public virtual void Exit() {
			ProgramUtil.Try(
				delegate {
					AppConfig.Instance.Save();
				},
				Program.ReleaseMutex,
				AppLog.FlushLogFile
			);
		}

		public virtual void InitColors() {
		}

		public virtual void SetImages() {
			Images.InitLookup();
			TableBase.CheckBoxOnImage = Images.CheckboxOn;
		}
		#endregion

		#region forms
		public abstract Form CreateMainForm();
		public abstract LinkFactory CreateLinkFactory();
		public abstract NntpApp.config.ConfigForm CreateConfigForm();
		public abstract NntpApp.forms.NewsgroupTabBase CreateNewsgroupTab();
		public abstract NntpApp.garnefen.GarnefenTabBase CreateGarnefenTab(string groupName, Garnefen thread, GarnefenView view);
		public abstract NntpApp.controls.ArticleContextMenuBase CreateArticleContextMenu(ArticleCommands cmds);
		public abstract NntpApp.garnefen.GarnefenContextControlBase CreateGarnefenContextMenu();

		public virtual void ModifyControls(Control control) {
		}

		public virtual void ConfigureChatMessageControl(NntpApp.chat.MessageControl c) {
		}

		public virtual void ConfigureCommentMessageControl(NntpApp.chat.MessageControl c) {
		}

		public virtual void ConfigureErrorDiagnosis(ErrorDiagnosis ed) {
		}
		#endregion

		#region features
		public virtual bool AllowChatMod {
			get { return false; }
		}

		public virtual bool AllowWindowMediaPlayer() {
			return false;
		}

		public virtual string GetAccountNamePrefix() {
			return "";
		}

		public virtual bool DoDisplayThreadCommentWelcomeMessage() {
			return true;
		}

		public virtual bool DoClearThreadCommentPanelAfterSend() {
			return true;
		}

		/// <summary>
		/// The languages offered for texts the user writes, the program's language first.
		/// </summary>
		public virtual string[] GetLanguageChoices(string currentLanguage) {
			System.Collections.Generic.List<string> choices = new System.Collections.Generic.List<string>(languageChoices);
			if (choices.Remove(currentLanguage))
				choices.Insert(0, currentLanguage);
			return choices.ToArray();
		}

		public void OnDisabledFeatureRequested(DisabledFeature feature) {
			DisabledFeatureRequestedHandler handler = DisabledFeatureRequested;
			if (handler != null)
				handler(feature);
		}

		/// <summary>
		/// Whether a trial account was made on this computer already; the base has no record, so
		/// it says false.
		/// </summary>
		public virtual bool HasCreatedTrialAccount() {
			return false;
		}

		public virtual void SetCreatedTrialAccount() {
		}
		#endregion
	}
}
