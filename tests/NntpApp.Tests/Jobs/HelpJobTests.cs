/*
 * Starts the program through JobsWindow, clicks every item of the help menu, and records which
 * screens each click opens. It then checks that the diagnosis and about items open their forms and
 * that the manual and support items open none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>Job 15: the help menu's items (manual, FAQ, error diagnosis, support page, about) run without an error.</summary>
	public class HelpJobTests
	{
		[Fact]
		public void HelpMenuItemsOpenTheirScreensOrPages()
		{
			Dictionary<string, List<string>> opened = new Dictionary<string, List<string>>();
			JobsWindow.Run(new string[0], main => {
				// the menus are named by their texts
				NntpApp.util.XResource r = NntpApp.controls.ApplicationMainMenu.resources;
				ToolStripMenuItem help = main.mainMenu.Items.OfType<ToolStripMenuItem>().First(m => m.Name == r.Translate("menu.help"));
				foreach (ToolStripMenuItem item in help.DropDownItems.OfType<ToolStripMenuItem>().ToList())
					opened[item.Name] = JobsWindow.Open(() => item.PerformClick());
				// Open stores its results under the menu item names, which are translated texts.
				// These lines copy each list to its resource key so that the asserts below read
				// them by key.
				foreach (string key in new[] { "menu.help.errorDiagnosis", "menu.help.about", "menu.help.manual", "menu.help.support" })
					opened[key] = opened[r[key]];
			});
			Assert.Equal(new[] { "ErrorDiagnosisForm" }, opened["menu.help.errorDiagnosis"]);
			Assert.Equal(new[] { "InfoAboutForm" }, opened["menu.help.about"]);
			// An empty list means no new form appeared during the second that Open waits.
			Assert.Empty(opened["menu.help.manual"]);
			Assert.Empty(opened["menu.help.support"]);
		}
	}
}
