/*
 * Extends the shared main menu customization by storing a typed reference to the menu control
 * before the base BeforeCreateControl runs.
 */
using System.Windows.Forms.Customization;
using ZalraDor.forms;
using System.Windows.Forms;
using NntpApp.BugReport;
using NntpApp.util;
using NntpApp.controls;
using wx;
using NntpApp.nntp;
using NntpApp.generator;
using LS.Windows.Forms.Tools;
using NntpApp.nntp.groups;

namespace wxNntpApp.forms
{
    [CustomizationAttribute(typeof(ZalraDor.forms.ZalraDorMainMenu))]
    public class ZalraDorMainMenu : wxNntpApp.controls.ApplicationMainMenuCustomization
    {
        ZalraDor.forms.ZalraDorMainMenu MainMenu
        {
            get;
            set;
        }

        public override void BeforeCreateControl(Control Control)
        {
            // The explicit cast throws if Control is not this menu type.
            MainMenu = (ZalraDor.forms.ZalraDorMainMenu)Control;          

            base.BeforeCreateControl(Control);
        }

        
    }
}
