/*
 * Adapts the settings form through three creation hooks. BeforeCreateControl drops "contentPanel"
 * and "hDividerControl", fixes the border style and switches the toolbar to tab mode.
 * AfterCreateWxWidgetsControl gives the window a 600 px minimum width and a vertical box sizer.
 * AfterCreateControl appends a standard OK/Cancel row to that sizer and fits the window. It
 * therefore needs the sizer set up beforehand. The settings tabs add themselves to their parent's
 * sizer.
 */
namespace wxNntpApp.nntp.config
{
	[System.Windows.Forms.Customization.Customization( typeof(NntpApp.nntp.config.ConfigForm) )]
	public class ConfigForm : System.Windows.Forms.Customization.IBeforeCreateControl, System.Windows.Forms.Customization.IAfterCreateControl, System.Windows.Forms.Customization.IAfterCreateWxWidgetsControl
	{
		public ConfigForm()
		{
		}

		public void BeforeCreateControl( System.Windows.Forms.Control Control )
		{
			// The controls are removed by name before creation, so they never get wx widgets of
			// their own.
			Control.Controls.Remove( "contentPanel" );
			Control.Controls.Remove( "hDividerControl" );
			( (System.Windows.Forms.Form)Control ).FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			( (NntpApp.controls.XToolbar)Control.Controls[ "toolbar" ] ).ToolBarType = NntpApp.controls.ToolBarType.eTabs;
		}

		public void AfterCreateControl( System.Windows.Forms.Control Control )
		{
			wx.StdDialogButtonSizer buttonSizer = new wx.StdDialogButtonSizer();
			buttonSizer.SetAffirmativeButton( (wx.Button)Control.FindControl( "buttonOK" ).WxWidgetsControl );
			buttonSizer.SetCancelButton( (wx.Button)Control.FindControl( "buttonCancel" ).WxWidgetsControl );
			buttonSizer.Realize();
			// The button row spans the full width, with a 10 px border left, right and below, and
			// none above.
			Control.WxWidgetsControl.Sizer.Add( buttonSizer, 0, wx.SizerFlags.eEXPAND | wx.SizerFlags.eLEFT | wx.SizerFlags.eRIGHT | wx.SizerFlags.eBOTTOM, 10 );
			Control.WxWidgetsControl.Fit();
		}

		public void AfterCreateWxWidgetsControl( System.Windows.Forms.Control Control )
		{
			// A height of -1 leaves only the width constrained.
			Control.WxWidgetsControl.MinSize = new System.Drawing.Size( 600, -1 );
			Control.WxWidgetsControl.Sizer = new wx.BoxSizer( wx.Orientation.eVERTICAL );
		}
	}
}
