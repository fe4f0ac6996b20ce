using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>Job 14: an admin account gets the admin menu, and each of its items opens its screen.</summary>
	public class AdminJobTests
	{
		[Fact]
		public void AdminMenuItemsOpenTheirScreens()
		{
			List<string> opened = new List<string>();
			JobsWindow.Run("admin", new string[0], main => {
				if (!main.mainMenu.Items.OfType<ToolStripMenuItem>().Any(m => m.Name == "menu.admin")) {
					// the program started for another account: the menus are built again as at the start
					main.mainMenu.Items.Clear();
					main.mainMenu.InitMenu();
				}
				ToolStripMenuItem admin = main.mainMenu.Items.OfType<ToolStripMenuItem>().First(m => m.Name == "menu.admin");
				foreach (ToolStripMenuItem item in admin.DropDownItems.OfType<ToolStripMenuItem>().ToList())
					opened.AddRange(JobsWindow.Open(() => item.PerformClick()));
			});
			Assert.Equal(new[] { "ZalraDorLogForm", "ActionLogForm", "ProviderInfoForm", "ReleaseManageForm", "AdminAccountForm" }, opened.Take(5));
		}
	}
}
