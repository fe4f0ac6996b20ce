/*
 * Runs the main window with developer features turned on and records what the Debug menu offers:
 * the number and names of the Dialogs submenu's items, and the form names that four items open.
 * The setting is switched on before the window runs and reset in a finally, so a failing run does
 * not leave developer features on for later tests. Every assertion runs after the window has
 * closed, on the values the callback stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NntpApp.nntp;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>Job 18: with developer features on, the debug menu's inspectors open.</summary>
	public class DebugJobTests
	{
		[Fact]
		public void DebugMenuOpensItsInspectors()
		{
			Dictionary<string, List<string>> opened = new Dictionary<string, List<string>>();
			int dialogs = 0;
			List<string> names = null;
			Settings.DeveloperFeaturesEnabled = true;
			try {
				JobsWindow.Run(new string[0], main => {
					if (main.mainMenu.menuDebug == null) {
						// the program started without developer features: the menu is added as at the start
						main.mainMenu.menuDebug = main.mainMenu.AddMenu("Debug");
						main.mainMenu.CreateDebugMenu();
					}
					ToolStripMenuItem debug = main.mainMenu.menuDebug;
					dialogs = debug.DropDownItems.OfType<ToolStripMenuItem>().First(m => m.Text == "Dialogs").DropDownItems.Count;
					names = debug.DropDownItems.OfType<ToolStripMenuItem>().First(m => m.Text == "Dialogs").DropDownItems.OfType<ToolStripMenuItem>().Select(m => m.Text).ToList();
					// Each item is clicked through JobsWindow.Open, and the returned list of form
					// names is stored under the item's text for the checks after the run.
					foreach (string text in new[] { "Show DownloadUpdateForm", "Test Modal", "Show AccountDisabledForm", "Show AccountNotFoundForm" }) {
						ToolStripMenuItem item = debug.DropDownItems.OfType<ToolStripMenuItem>().First(m => m.Text == text);
						opened[text] = JobsWindow.Open(() => item.PerformClick());
					}
				});
			} finally {
				Settings.DeveloperFeaturesEnabled = false;
			}
			Assert.True(dialogs > 50);
			// each dialog item makes its form: none is of an abstract form class
			Assert.DoesNotContain(names, n => typeof(NntpApp.util.MainWindow).Assembly.GetTypes().Any(t => t.Name == n && t.IsAbstract && t.IsSubclassOf(typeof(Form))));
			Assert.Contains("DownloadUpdateForm", opened["Show DownloadUpdateForm"]);
			Assert.Equal(new[] { "ShutdownStartForm" }, opened["Test Modal"]);
			Assert.Equal(new[] { "InfoAccountDisabledForm" }, opened["Show AccountDisabledForm"]);
			Assert.Equal(new[] { "InfoAccountNotFoundForm" }, opened["Show AccountNotFoundForm"]);
		}
	}
}
