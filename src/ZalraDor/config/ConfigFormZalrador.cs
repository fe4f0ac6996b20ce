/*
 * Builds the settings dialog with six tabs: DoInitConfigTabs maps each ConfigTabID to a tab
 * instance, and InitToolbar adds one toolbar button per ID, each with a label looked up in
 * resources and an icon from Images.
 */
using System.Windows.Forms;
using NntpApp;
using NntpApp.config;
using NntpApp.util;

namespace ZalraDor.config
{
	public class ConfigFormZalrador : ConfigForm
	{
		public ConfigFormZalrador()
		{
		}

		public override void DoInitConfigTabs()
		{
			configTabs.Add(ConfigTabID.tabAccount, new ConfigTabServer());
			configTabs.Add(ConfigTabID.tabDownload, new ConfigTabDownload());
			configTabs.Add(ConfigTabID.tabChat, new ConfigTabChat());
			configTabs.Add(ConfigTabID.tabMisc, new ConfigTabApplication());
			// The proxy tab is ZalraDor's own class; the other five come from NntpApp.config.
			configTabs.Add(ConfigTabID.tabProxyserver, new ZalraDor.nntp.config.ConfigTabProxy());
			configTabs.Add(ConfigTabID.tabWeb, new ConfigTabWeb());
		}

		public override void InitToolbar()
		{
			toolbar.BackColor = WinUtil.ColorControlLight;
			toolbar.DefaultStyle = NntpApp.controls.XToolbarStyle.ImageLeft;

			// Each button reuses a ConfigTabID registered in DoInitConfigTabs, so a tab added or
			// removed there needs the same change here.
			AddToolbarItem(ConfigTabID.tabAccount, resources, resources[@"Toolbar.Account"], Images.Identity_32x32);
			AddToolbarItem(ConfigTabID.tabDownload, resources, resources[@"Toolbar.Download"], Images.ToolbarTransferlist);
			AddToolbarItem(ConfigTabID.tabChat, resources, resources[@"Toolbar.ZalraDorChat"], Images.ToolbarChat);
			AddToolbarItem(ConfigTabID.tabMisc, resources, resources[@"Toolbar.Application"], Images.ToggleLog_32x32);
			AddToolbarItem(ConfigTabID.tabProxyserver, resources, resources[@"Toolbar.Proxy"], Images.Window_32x32);
			AddToolbarItem(ConfigTabID.tabWeb, resources, resources[@"Toolbar.Web"], Images.Browser_32x32);
		}
	}
}
