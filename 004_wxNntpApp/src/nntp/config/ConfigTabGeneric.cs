/*
 * Serves as the shared arrangement for five settings tabs. When a tab's wx widget is created, it
 * is added to its parent's sizer to fill the available space, and the parent is remembered. Each
 * later visibility change of the tab then refits that parent, so showing or hiding a tab resizes
 * the window to its content. The hook is virtual so that subclasses can skip it.
 */
using System;

namespace wxNntpApp.nntp.config
{
	[System.Windows.Forms.Customization.Customization( typeof(NntpApp.nntp.config.ConfigTabWatch) )]
	[System.Windows.Forms.Customization.Customization( typeof(NntpApp.nntp.config.ConfigTabWeb) )]
	[System.Windows.Forms.Customization.Customization( typeof(NntpApp.nntp.config.ConfigTabDownload) )]
	[System.Windows.Forms.Customization.Customization( typeof(NntpApp.nntp.config.ConfigTabChat) )]
	[System.Windows.Forms.Customization.Customization( typeof(NntpApp.nntp.config.ConfigTabApplication) )]
	public class ConfigTabGeneric : System.Windows.Forms.Customization.SimpleArrangement.SimpleArrangement, System.Windows.Forms.Customization.IAfterCreateWxWidgetsControl
	{
		public ConfigTabGeneric()
		{
		}

		public virtual void AfterCreateWxWidgetsControl( System.Windows.Forms.Control Control )
		{
			Control.Parent.WxWidgetsControl.Sizer.Add( Control.WxWidgetsControl, 1, wx.SizerFlags.eEXPAND, 0 );
			// The handler is attached once for each wx widget created, so each toggle of
			// visibility triggers a Fit.
			Control.VisibleChanged += new EventHandler( Control_VisibleChanged );
			TopLevelWindow = Control.Parent;
		}

		private void Control_VisibleChanged( object sender, EventArgs e )
		{
			TopLevelWindow.WxWidgetsControl.Fit();
		}

		/// <summary>
		/// This holds the immediate parent, not the top-level control. It is null until
		/// AfterCreateWxWidgetsControl has run.
		/// </summary>
		private System.Windows.Forms.Control TopLevelWindow { get; set; }
	}
}
