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

		/// <summary>
		/// The order of adding sets which tab goes with which entry; each ID may be added only
		/// once.
		/// </summary>
		public override void DoInitConfigTabs()
		{
			configTabs.Add(ConfigTabID.Account, new ConfigTabServer());
			configTabs.Add(ConfigTabID.Download, new ConfigTabDownload());
			configTabs.Add(ConfigTabID.ZalraDorChat, new ConfigTabChat());
			configTabs.Add(ConfigTabID.Application, new ConfigTabApplication());
			configTabs.Add(ConfigTabID.Proxy, new ZalraDor.nntp.config.ConfigTabProxy());
			configTabs.Add(ConfigTabID.Web, new ConfigTabWeb());
		}

		/// <summary>
		/// The toolbar has one button for each tab added above, using the same IDs.
		/// </summary>
		public override void InitToolbar()
		{
			toolbar.BackColor = WinUtil.ColorControlLight;
			toolbar.DefaultStyle = NntpApp.controls.XToolbarStyle.ImageLeft;

			AddToolbarItem(ConfigTabID.Account, resources, resources[@"Toolbar.Account"], Images.Identity_32x32);
			AddToolbarItem(ConfigTabID.Download, resources, resources[@"Toolbar.Download"], Images.ToolbarTransferlist);
			AddToolbarItem(ConfigTabID.ZalraDorChat, resources, resources[@"Toolbar.ZalraDorChat"], Images.ToolbarChat);
			AddToolbarItem(ConfigTabID.Application, resources, resources[@"Toolbar.Application"], Images.ToggleLog_32x32);
			AddToolbarItem(ConfigTabID.Proxy, resources, resources[@"Toolbar.Proxy"], Images.Window_32x32);
			AddToolbarItem(ConfigTabID.Web, resources, resources[@"Toolbar.Web"], Images.Browser_32x32);
		}
	}
}
