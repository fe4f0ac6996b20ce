/*
 * Renders the settings page, in which one of six tabs is chosen by the `page` parameter and the
 * account tab is the default. Each tab method runs before its template section is added. When the
 * `save` parameter is present, the method first reads the form, writes the values into `AppConfig`
 * and persists them. It then always puts the current values into the context for the template. The
 * page is assembled from the Begin section, the tab section and the End section, and `base.Print`
 * renders it. An unrecognised `page` value produces only the Begin and End sections.
 */
using System;
using NntpApp.nntp;
using NntpApp.nntp.chat;
using NntpApp.nntp.proxy;
using NntpApp.util;

namespace NntpApp.web
{
	public class ViewSettings : WebPage {
		public ViewSettings() {
			SelectedTab = SelectedTabEnum.Settings;
		}

		public override void Print(WebContext ctx) {
			Title = ctx.GetResource("Config", "title");
			InitContentBox(ctx);

			// These ids must match the `page` values used in the tab links built by `GetTabs`.
			const string TabAccount = "account";
			const string TabDownload = "download";
			const string TabChat = "chat";
			const string TabMisc = "misc";
			const string TabProxyserver = "proxyserver";
			const string TabWeb = "web";

			Template template = ctx.GetTemplate("settings");
			string page = ctx.GetParam("page");
			// A missing or empty `page` parameter selects the account tab.
			if (StringUtil.IsEmpty(page))
				page = TabAccount;
			ctx.Set("tabs", GetTabs(ctx, page));

			Add(template.Get("Begin"));

			if (page == TabAccount) {
				ViewAccount(ctx);
				Add(template.Get("Account"));
			} else if (page == TabDownload) {
				ViewDownload(ctx);
				Add(template.Get("Download"));
			} else if (page == TabChat) {
				ViewChat(ctx);
				Add(template.Get("Chat"));
			} else if (page == TabMisc) {
				ViewMisc(ctx);
				Add(template.Get("Misc"));
			} else if (page == TabProxyserver) {
				ViewProxyServer(ctx);
				Add(template.Get("Proxyserver"));
			} else if (page == TabWeb) {
				ViewWeb(ctx);
				Add(template.Get("Web"));
			}

			Add(template.Get("End"));

			// Rendering happens only here, after all sections and context values are in place.
			base.Print(ctx);
		}

		private void ViewAccount(WebContext ctx) {
			// save settings?
			if (ctx.IsParam("save")) {
				// language
				string language = ctx.GetParam("language");
				// The language changes only when a non-empty value differs from the stored one.
				// The restart notice is shown and the config is saved at once, and
				// `Settings.InitLanguage` applies the new language.
				if (StringUtil.IsNotEmpty(language) && AppConfig.Instance.GetLanguage() != language) {
					// notify user about restart required
					ctx.Set("infoRestart", ctx.GetResource("Config: Server", "labelLanguageInfo"));
					AppConfig.Instance.SetLanguage(language);
					AppConfig.Instance.Save();

					Settings.InitLanguage(language);
				}

				// other settings
				string username = ctx.GetParam("username");
				// Only a non-empty username is trimmed. Null or empty values go to `SetLogin`
				// unchanged.
				if (StringUtil.IsNotEmpty(username)) username = username.Trim();
				string password = ctx.GetParam("password");
				if (StringUtil.IsNotEmpty(password)) {
					password = password.Trim();
					// The form shows asterisks in place of the stored password. A value made only
					// of asterisks is therefore taken as unchanged and replaced by null, so "****"
					// becomes null while "ab*" is kept.
					if (IsFillerPassword(password))
						password = null;
				}

				AppConfig.Instance.SetLogin(username, password);
				AppConfig.Instance.Save();
				SetSettingsSaved(ctx);
			}

			// parse nice server name
			ctx.Set("labelAccount", NntpApp.nntp.server.Partner.Instance.TranslateAppName(ctx.GetResource("Config: Server", "account"), false));
			ctx.Set("username", AppConfig.Instance.GetLogin());
			// The field gets one asterisk per character of the stored password and never the
			// password itself.
			ctx.Set("password", GetFillerPassword());
			ctx.Set("languages", GetLanguages(ctx, AppConfig.Instance.GetLanguage()));
		}

		private void ViewDownload(WebContext ctx) {
			// save settings?
			if (ctx.IsParam("save")) {
				string folder = ctx.GetParam("folder");
				// The folder and its related checkboxes are updated only when the form sent a
				// folder field. An absent checkbox reads as false.
				if (folder != null) {
					AppConfig.Instance.SetDownloadFolder(folder);
					AppConfig.Instance.SetDownloadFolderNewsgroup(ctx.IsParam("checkBoxDownloadNewsgroup"));
					AppConfig.Instance.SetDownloadFolderGarnefen(ctx.IsParam("checkBoxDownloadGarnefen"));
					AppConfig.Instance.SetEnableSSL(ctx.IsParam("checkBoxEnableSSL"));
					AppEvents.FireDownloadFolderChanged(DownloadFolderMessage.RELOAD_NGTABS);
				}

				AppConfig.Instance.SetSpeedLimitEnabled(ctx.IsParam("checkBoxLimitSpeed"));
				// Missing numbers default to 0. `InitDownloadSpeed` runs after the value and unit
				// are stored so that it sees both new values.
				AppConfig.Instance.SetSpeedLimitValue(ctx.GetParamInt("speedLimitValue", 0));
				AppConfig.Instance.SetSpeedLimitUnit(ctx.GetParamInt("speedLimitUnit", 0));
				AppConfig.Instance.InitDownloadSpeed();
				// A missing connection count defaults to 5.
				AppConfig.Instance.SetNntpConnections(ctx.GetParamInt("connections", 5));

				AppConfig.Instance.Save();
				SetSettingsSaved(ctx);
			}

			// show settings
			ctx.Set("folder", AppConfig.Instance.GetDownloadFolder());
			ctx.Set("checkBoxDownloadNewsgroup", new WebCheckbox("checkBoxDownloadNewsgroup", ctx.GetResource("Config: Download", "checkBoxDownloadNewsgroup"), AppConfig.Instance.GetDownloadFolderNewsgroup()));
			ctx.Set("checkBoxDownloadGarnefen", new WebCheckbox("checkBoxDownloadGarnefen", ctx.GetResource("Config: Download", "checkBoxDownloadThread"), AppConfig.Instance.GetDownloadFolderGarnefen()));
			// The SSL checkbox is offered only when the server list reports SSL as available.
			if(NewsServerList.Instance.GetSSLAvailable())
				ctx.Set("checkBoxEnableSSL", new WebCheckbox("checkBoxEnableSSL", ctx.GetResource("Config: Download", "use_ssl"), AppConfig.Instance.GetEnableSSL()));
			ctx.Set("checkBoxLimitSpeed", new WebCheckbox("checkBoxLimitSpeed", ctx.GetResource("Config: Download", "checkBoxLimitSpeed"), AppConfig.Instance.GetSpeedLimitEnabled()));
			ctx.Set("speedLimitValue", AppConfig.Instance.GetSpeedLimitValue());

			WebComboBox combo = new WebComboBox("speedLimitUnit");
			// The entry ids "0" and "1" are the stored unit numbers, so `SelectedID` compares
			// against the unit converted to a string.
			combo.AddEntry("0", "kbit/s");
			combo.AddEntry("1", "kbyte/s");
			combo.SelectedID = AppConfig.Instance.GetSpeedLimitUnit().ToString();
			ctx.Set("speedLimitUnit", combo);

			combo = new WebComboBox("connections");
			// Offers connection counts from 1 to 30.
			for (int i = 1; i <= 30; ++i)
				combo.AddEntry(i.ToString(), i.ToString());
			combo.SelectedID = AppConfig.Instance.GetNntpConnections().ToString();
			ctx.Set("comboConnections", combo);
		}

		private void ViewMisc(WebContext ctx) {
			// save settings?
			if (ctx.IsParam("save")) {
				// thumbnails per page
				int thumbs = ctx.GetParamInt("thumbsPerPage", 0);
				// Zero, a negative number or a missing field leaves the stored thumbnail count
				// unchanged.
				if (thumbs > 0)
					AppConfig.Instance.SetThumbnailsPerPageWeb(thumbs);

				// recycle bin
				AppConfig.Instance.SetUseRecycleBin(ctx.IsParam("checkBoxRecycleBin"));

				// erotic filter
				AppConfig.Instance.SetFilterErotic(ctx.IsParam("checkBoxFilterErotic"));

				// auto download
				AppConfig.Instance.SetAutoDLUnrar(ctx.IsParam("checkBoxDLWizardUnrar"));

				// hide flatrate memory meter
				AppConfig.Instance.SetFlatrateOptional(ctx.IsParam("checkBoxFlatrateOptional"));

				AppConfig.Instance.Save();
				SetSettingsSaved(ctx);
			}

			// show settings
			ctx.Set("thumbsPerPage", AppConfig.Instance.GetThumbnailsPerPageWeb());
			CheckboxMisc(ctx, "checkBoxRecycleBin", AppConfig.Instance.GetUseRecycleBin());
			CheckboxMisc(ctx, "checkBoxFilterErotic", AppConfig.Instance.GetFilterErotic());
			CheckboxMisc(ctx, "checkBoxDLWizardUnrar", AppConfig.Instance.GetAutoDLUnrar());
			CheckboxMisc(ctx, "checkBoxFlatrateOptional", AppConfig.Instance.GetFlatrateOptional());
		}

		/// <summary>
		/// True only for a non-empty string made entirely of `*`, which matches what
		/// `GetFillerPassword` produces.
		/// </summary>
		private bool IsFillerPassword(string str) {
			if (StringUtil.IsEmpty(str))
				return false;
			foreach (char c in str) {
				if (c != '*')
					return false;
			}
			return true;
		}

		private string GetFillerPassword() {
			return GetFillerPassword(PlatformSpecific.Instance.GetPassword());
		}

		private string GetFillerPassword(string pwd) {
			// A null password gives an empty filler string.
			int len = pwd == null ? 0 : pwd.Length;
			return new string('*', len);
		}

		private void ViewProxyServer(WebContext ctx) {
			ProxyConfig cfg = AppConfig.Instance.ProxyConfig;

			// save settings?
			if (ctx.IsParam("save")) {
				// proxyserver tab settings
				cfg.ProxyPort = ctx.GetParamInt("port", 1080);
				cfg.ProxyLogin = ctx.GetParam("username", "");
				cfg.ProxyPassword = ctx.GetParam("password", "");
				cfg.ProxyType = GetProxyTypeFromString(ctx.GetParam("proxytype"));

				// server must not by empty
				string server = ctx.GetParam("server");
				// A missing server field keeps the old server, while an empty one is stored. Any
				// proxy type other than `NoProxy` without a server shows an error, yet the config
				// is written in both cases.
				if (server != null)
					cfg.ProxyServer = server;
				if (cfg.ProxyType != ProxyType.NoProxy && StringUtil.IsEmpty(server)) {
					SetError(ctx, ctx.GetResource("Config: Proxy", "missing_server"));
				} else {
					SetSettingsSaved(ctx);
				}

				AppConfig.Instance.SaveProxyConfig();
				AppConfig.Instance.Save();
			}

			ctx.Set("proxyserverType", GetComboProxyTypes(ctx));
			ctx.Set("server", cfg.ProxyServer);
			ctx.Set("port", cfg.ProxyPort.ToString());
			ctx.Set("username", cfg.ProxyLogin);
			ctx.Set("password", cfg.ProxyPassword);
		}
		
		private void ViewWeb(WebContext ctx) {
			// save settings?
			if (ctx.IsParam("save")) {
				// enabled/disable
				AppConfig.Instance.SetWebserverEnabled(ctx.IsParam("enableServer"));

				// other settings
				int port = ctx.GetParamInt("port", 0);
				// A port outside 1–65535, or a missing one (default 0), leaves the stored port
				// unchanged.
				if (port > 0 && port <= 65535)
					AppConfig.Instance.SetWebserverPort(port);
				// An id that matches no theme, including the default −1, leaves the theme
				// unchanged.
				WebTheme theme = WebTheme.GetByID(ctx.GetParamInt("theme", -1));
				if (theme != null)
					WebConfig.SetTheme(theme);
				AppConfig.Instance.SetWebserverNetwork(ctx.IsParam("networkAccess"));
				SetSettingsSaved(ctx);
				AppConfig.Instance.Save();

				// After listeners are notified, the redirect reloads the web tab with `saved` set.
				// The saved notice is then shown by the check below on the next request.
				AppEvents.FireWebserverSettingsChanged();

				throw new WebRedirect("/settings?page=web&saved");
			}

			if (ctx.IsParam("saved"))
				SetSettingsSaved(ctx);

			// show settings
			ctx.Set("enableServer", new WebCheckbox("enableServer", ctx.GetResource("Config: Web", "enableServer"), AppConfig.Instance.GetWebserverEnabled()));
			ctx.Set("port", AppConfig.Instance.GetWebserverPort());
			ctx.Set("networkAccess", new WebCheckbox("networkAccess", ctx.GetResource("Config: Web", "networkAccess"), AppConfig.Instance.GetWebserverNetwork()));

			// theme
			WebComboBox themeCombo = new WebComboBox("theme");
			// The theme whose id matches the current theme is shown as selected.
			themeCombo.SelectedID = WebTheme.Current.ID.ToString();
			foreach (WebTheme theme in WebTheme.AllThemes)
				themeCombo.AddEntry(theme.ID.ToString(), theme.TranslatedName);
			ctx.Set("themeCombo", themeCombo);
		}

		private void ViewChat(WebContext ctx) {
			// save settings?
			if (ctx.IsParam("save")) {
				string nickname = ctx.GetParam("nickname");
				bool register = ctx.IsParam("checkBoxRegister");
				// The saved notice appears only when `SaveNickname` accepts the input, but the
				// config is saved either way.
				if (SaveNickname(ctx, nickname, register))
					SetSettingsSaved(ctx);
				AppConfig.Instance.Save();
			}

			ctx.Set("nickname", ChatUtil.GetNickname());
			ctx.Set("nicknameLen", 12L);
			ctx.Set("checkBoxRegister", new WebCheckbox("checkBoxRegister", ctx.GetResource("Config: Chat", "checkBoxRegister"), AppConfig.Instance.GetChatRegisterNickname()));
		}

		/// <summary>
		/// A nickname that normalises to null sets an error and returns false. Otherwise the method
		/// returns true. The nickname and register flag are stored, and the server nickname is
		/// updated, only when `CheckNickname` returns a name and either the name or the register
		/// flag differs from the stored values.
		/// </summary>
		private bool SaveNickname(WebContext ctx, string nickname, bool register) {
			string oldNickname = ChatUtil.GetNickname();
			bool oldRegister = AppConfig.Instance.GetChatRegisterNickname();

			// trim
			nickname = ChatUtil.NormalizeNickname(nickname);
			if (nickname == null) {
				// missing nickname
				SetError(ctx, ctx.GetResource("Config: Chat", "error_nickname"));
				return false;
			}

			nickname = ChatUtil.CheckNickname(nickname);
			if (nickname != null)
				if (oldNickname != nickname || oldRegister != register) {
					// save new nickname
					AppConfig.Instance.SetChatRegisterNickname(register);
					ChatUtil.SetNickname(nickname);

					// connect with new nickname
					ChatUtil.SetServerNickname(nickname);
				}
			return true;
		}

		/// <summary>
		/// The message and the Error section are both placed in the context for the template to
		/// show.
		/// </summary>
		private void SetError(WebContext ctx, string errorMsg) {
			ctx.Set("errorMsg", errorMsg);
			ctx.Set("errorInfo", ctx.GetTemplate("settings").Get("Error"));
		}

		private void SetSettingsSaved(WebContext ctx) {
			ctx.Set("savedInfo", ctx.GetTemplate("settings").Get("SavedInfo"));
		}

		private void CheckboxMisc(WebContext ctx, string name, bool isChecked) {
			ctx.Set(name, new WebCheckbox(name, ctx.GetResource("Config: Misc", name), isChecked));
		}

		/// <summary>
		/// Each tab links back to /settings with its page id. Exactly the tab equal to `page` is
		/// marked active, so an unknown page leaves none active.
		/// </summary>
		private WebElement GetTabs(WebContext ctx, string page) {
			WebTabControl ctrl = new WebTabControl();
			ctrl.Add("tabnav-account", "/settings?page=account", ctx.GetResource("Config", "tabAccount"), page == "account");
			ctrl.Add("tabnav-download", "/settings?page=download", ctx.GetResource("Config", "tabDownload"), page == "download");
			ctrl.Add("tabnav-comments", "/settings?page=chat", ctx.GetResource("Config", "tabChat"), page == "chat");
			ctrl.Add("tabnav-something", "/settings?page=misc", ctx.GetResource("Config", "tabMisc"), page == "misc");
			ctrl.Add("tabnav-application", "/settings?page=proxyserver", ctx.GetResource("Config", "tabProxyserver"), page == "proxyserver");
			ctrl.Add("tabnav-world", "/settings?page=web", ctx.GetResource("Config", "tabWeb"), page == "web");
			return ctrl;
		}

		/// <summary>
		/// Entry ids are culture names compared with the stored language to preselect one. Labels
		/// come from resources.
		/// </summary>
		private WebElement GetLanguages(WebContext ctx, string language) {
			WebComboBox combo = new WebComboBox("language");
			combo.SelectedID = language;
			combo.AddEntry("en-US", ctx.GetResource("", "en_n"));
			combo.AddEntry("de-DE", ctx.GetResource("", "de_n"));
			combo.AddEntry("fr-FR", ctx.GetResource("", "fr_n"));
			combo.AddEntry("es-ES", ctx.GetResource("", "es_n"));
			combo.AddEntry("it-IT", ctx.GetResource("", "it_n"));
			combo.AddEntry("nl-NL", ctx.GetResource("", "nl_n"));
			combo.AddEntry("ro-RO", ctx.GetResource("", "ro_n"));
			combo.AddEntry("pt-PT", ctx.GetResource("", "pt_n"));
			combo.AddEntry("tr-TR", ctx.GetResource("", "tr_n"));
			combo.AddEntry("zh-ZH", ctx.GetResource("", "zh_n"));
			return combo;
		}

		/// <summary>
		/// Entry ids must match the strings handled by `GetProxyTypeFromEnum` and
		/// `GetProxyTypeFromString`.
		/// </summary>
		private WebComboBox GetComboProxyTypes(WebContext ctx) {
			WebComboBox combo = new WebComboBox("proxytype");
			combo.SelectedID = GetProxyTypeFromEnum(AppConfig.Instance.ProxyConfig.ProxyType);
			combo.AddEntry("proxy_none", ctx.GetResource("Config: Proxy", "proxy_none"));
			combo.AddEntry("proxy4", ctx.GetResource("Config: Proxy", "proxy4"));
			combo.AddEntry("proxy5", ctx.GetResource("Config: Proxy", "proxy5"));
			combo.AddEntry("http", ctx.GetResource("Config: Proxy", "http"));
			return combo;
		}

		/// <summary>
		/// Both mappings fall back to NoProxy and "proxy_none"; the strings must match the combo entry
		/// ids.
		/// </summary>
		private string GetProxyTypeFromEnum(ProxyType proxyType) {
			if (proxyType == ProxyType.NoProxy)
				return "proxy_none";
			if (proxyType == ProxyType.Socks4)
				return "proxy4";
			if (proxyType == ProxyType.Socks5)
				return "proxy5";
			if (proxyType == ProxyType.Http)
				return "http";
			return "proxy_none";
		}

		/// <summary>
		/// A null value, which is what a missing form field gives, also maps to `NoProxy`.
		/// </summary>
		private ProxyType GetProxyTypeFromString(string proxyType) {
			if (proxyType == "proxy_none")
				return ProxyType.NoProxy;
			if (proxyType == "proxy4")
				return ProxyType.Socks4;
			if (proxyType == "proxy5")
				return ProxyType.Socks5;
			if (proxyType == "http")
				return ProxyType.Http;
			return ProxyType.NoProxy;
		}
	}
}
