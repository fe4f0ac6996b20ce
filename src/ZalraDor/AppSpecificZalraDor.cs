/*
 * Supplies the ZalraDor variant of the shared AppSpecific hooks: factory overrides hand back
 * ZalraDor's own main form, tabs, context menus, link factory and config form, while the startup
 * overrides set the language, settings, partner and background services. SetDefaultSettings
 * derives a language key from the command line, and InitNntpCore initializes ZalraDor settings
 * before the base core and then registers the start-up tasks. A registry entry under
 * HKEY_CLASSES_ROOT records whether a trial account was created; the setter writes it and the
 * check reads it back.
 */
using System;
using System.IO;
using System.Threading;
using System.Timers;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using NntpApp;
using NntpApp.nntp;
using NntpApp.nntp.bookmark;
using NntpApp.nntp.api;
using NntpApp.nntp.autodl;
using NntpApp.util;
using NntpApp.web;

namespace ZalraDor
{
    public class AppSpecificZalraDor : AppSpecific
    {
        /// <summary>
        /// Subscribes to the inherited DisabledFeatureRequested event so that any request for a
        /// disabled feature opens InfoFeatureNotAvailable for that feature.
        /// </summary>
        public AppSpecificZalraDor()
        {
            DisabledFeatureRequested += new DisabledFeatureRequestedHandler(OnDisabledFeatureRequested);
        }

        public override bool AllowChatMod { get { return true; } }

        public override string GetAccountNamePrefix()
        {
            return "XS";
        }

        public override Form CreateMainForm()
        {
            return new forms.ZalraDorForm();
        }

        public override void SetDefaultSettings(string cmdline)
        {
            NntpApp.nntp.Settings.InitLanguage(GetLanguageKey(cmdline));
        }

        /// <summary>
        /// ZalraDorSettings.Initialize runs before base.InitNntpCore, so ZalraDor settings are in
        /// place by the time the base core initializes.
        /// </summary>
        public override void InitNntpCore()
        {
            NntpApp.nntp.ZalraDorSettings.Initialize();

            base.InitNntpCore();

            // These delegates are only handed to AppEvents here; none of them runs inside this
            // method.
            NntpApp.nntp.AppEvents.AddInitFunctions(new System.Threading.ThreadStart[]
                {
                    delegate { BookmarkExistsCheck.Instance.Run(); },
                    delegate { CheckFreeDiskSpace.Instance.Init(); },
                    delegate
                        {
                            // Create is called before Instance is read in the same delegate, so
                            // Initialize runs on the manager this call just created.
                            AutoDownloadManager.Create();
                            AutoDownloadManager.Instance.Initialize();
                        },
                    delegate { DeleteEmptyFoldersThread.Instance.Init(); },
                    delegate { WebServer.Instance.Init(); },
                    delegate { APIServer.Instance.Init(); },
                    delegate { NntpApp.nntp.scheduler.SchedulerTimer.Instance.Init(); },
                    delegate { NntpApp.nntp.server.SystemCategoryUtil.DeleteOldNewsgroupWizardCategories(); },
                });
        }

        /// <summary>
        /// Maps the two letters after "-lang=" to a language key, or returns null; e.g. "app.exe
        /// -lang=DE-AT" gives "DE-AT", then "de", then "german".
        /// </summary>
        static string GetLanguageKey(string cmdline)
        {
            if (StringUtil.IsEmpty(cmdline))
            {
                return null;
            }

            // IndexOf finds only the first, case-sensitive "-lang="; a later second option is
            // never read.
            int index = cmdline.IndexOf(@"-lang=");

            if (index == -1)
            {
                return null;
            }

            string lang = cmdline.Substring(index + @"-lang=".Length);

            // Returns null when fewer than two characters follow "-lang=", so Substring(0, 2)
            // below cannot run past the end.
            if (lang.Length < 2)
            {
                return null;
            }

            // Only the first two characters count and their case is ignored, so "-lang=fr" and
            // "-lang=FRx" both give "french".
            lang = lang.Substring(0, 2).ToLower();

            if (lang == @"en")
            {
                return @"english";
            }

            if (lang == @"de")
            {
                return @"german";
            }

            if (lang == @"br")
            {
                return @"brazilian";
            }

            if (lang == @"se")
            {
                return @"swedish";
            }

            if (lang == @"no")
            {
                return @"norwegian";
            }

            if (lang == @"fr")
            {
                return @"french";
            }

            if (lang == @"dk")
            {
                return @"danish";
            }

            if (lang == @"tr")
            {
                return @"turkish";
            }

            // "da" and "dk" both give "danish", so either code selects Danish.
            if (lang == @"da")
            {
                return @"danish";
            }

            // Any other two-letter code, such as "es", also returns null, the same as having no
            // option.
            return null;
        }

        /// <summary>
        /// The base partner setup runs first, then ZalraDorPartner is given the partner type and ID
        /// from Settings.
        /// </summary>
        public override void InitPartner()
        {
            base.InitPartner();

            NntpApp.nntp.ZalraDorPartner.InitPartner(NntpApp.nntp.Settings.PartnerType, NntpApp.nntp.Settings.PartnerID);
        }

        public override void ConfigureChatMessageControl(NntpApp.chat.MessageControl c)
        {
            c.MessageListBackgroundImage = (Image)Images.BackgroundChat;
        }

        public override void ConfigureCommentMessageControl(NntpApp.chat.MessageControl c)
        {
            c.MessageListBackgroundImage = (Image)Images.BackgroundChat;
        }

        public override void ConfigureErrorDiagnosis(NntpApp.nntp.server.ErrorDiagnosis ed)
        {
            // Adds three test endpoints: the news host on 443 and 119 with the flag true, and the
            // language-dependent web domain on 80 with the flag false.
            ed.AddTestServer("news.zalrador.de", 443, true);
            ed.AddTestServer("news.zalrador.de", 119, true);
            ed.AddTestServer(ZalradorDomain.GetDomainByLanguage(), 80, false);
        }

        public override void InitColors()
        {
            WinUtil.ColorOuterTabPage = WinUtil.ColorControl;
            WinUtil.ColorInnerTabPage = WinUtil.ColorControl;
        }

        private void OnDisabledFeatureRequested(DisabledFeature feature)
        {
            forms.InfoFeatureNotAvailable.DoShow(feature);
        }

        public override NntpApp.garnefen.GarnefenTabBase CreateGarnefenTab(string groupName, Garnefen thread, GarnefenView view)
        {
            return new garnefen.GarnefenTab(groupName, thread, view);
        }

        public override NntpApp.forms.NewsgroupTabBase CreateNewsgroupTab()
        {
            return new NntpApp.forms.NewsgroupTab();
        }

        public override LinkFactory CreateLinkFactory()
        {
            return new nntp.LinkFactoryZalraDor();
        }

        public override NntpApp.config.ConfigForm CreateConfigForm()
        {
            return new config.ConfigFormZalrador();
        }

        public override bool AllowWindowMediaPlayer()
        {
            return true;
        }

        public override NntpApp.controls.ArticleContextMenuBase CreateArticleContextMenu(ArticleCommands cmds)
        {
            return new forms.ArticleContextMenu(cmds);
        }

        public override NntpApp.garnefen.GarnefenContextControlBase CreateGarnefenContextMenu()
        {
            return new garnefen.GarnefenContextControl();
        }

        public override void ModifyControls(Control control)
        {
        }

        /// <summary>
        /// Returns true only when the key opens and its default value is a non-empty string; if the
        /// key is missing, the result stays false.
        /// </summary>
        public override bool HasCreatedTrialAccount()
        {
            bool result = false;

            try
            {
                // The key name is "zalrador-" followed by 5, i.e. "zalrador-5"; the setter below
                // writes the same key.
                RegistryKey rk = Registry.ClassesRoot.OpenSubKey(@"zalrador-" + 5);

                if (rk != null)
                {
                    try
                    {
                        // If the default value is not a string, the cast throws, the outer catch
                        // logs the error, and the result stays false.
                        result = StringUtil.IsNotEmpty((string)rk.GetValue(null));
                    }
                    finally
                    {
                        rk.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Log(ex);
            }

            // The outcome is logged on every path, including after a caught exception.
            AppLog.Log(@"AllowTrialAccount: " + result);

            return result;
        }

        public override void SetCreatedTrialAccount()
        {
            // Unlike the check above, this write swallows any exception without logging it, so
            // callers never learn that the marker was not stored.
            try
            {
                // CreateSubKey opens the key if it exists or creates it; the non-empty default
                // value makes HasCreatedTrialAccount return true from then on.
                RegistryKey rk = Registry.ClassesRoot.CreateSubKey(@"zalrador-" + 5);

                try
                {
                    rk.SetValue(null, @"ZalraDor-Trial");
                }
                finally
                {
                    rk.Close();
                }
            }
            catch
            {
            }
        }
    }
}
