/*
 * Adjusts the configuration dialog for wx. Before creation, it drops the content panel and
 * divider, fixes the border and makes the toolbar a toolbox. Once the wx control exists, it gets a
 * 600-pixel minimum width and a new vertical root sizer. AfterCreateControl appends the OK and
 * Cancel buttons to that sizer and then sizes the window.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using wx;
using NntpApp;

namespace wxNntpAppCommon.config
{
	[CustomizationAttribute(typeof(NntpApp.config.ConfigForm))]
	public class ConfigForm: IBeforeCreateControl, IAfterCreateControl, IAfterCreateWxWidgetsControl
	{
		/// <summary>
		/// Shared by all instances; while false, the toolbar does not smart-fit after clicks and
		/// the window is sized by hand below.
		/// </summary>
		private static bool smartFitStrategy = false;
		
		public ConfigForm() {}
		
		public void BeforeCreateControl(Control Control)
		{
			Control.Controls.Remove("contentPanel");
			Control.Controls.Remove("hDividerControl");
			
			((Form) Control).FormBorderStyle = FormBorderStyle.FixedSingle;

			((NntpApp.controls.XToolbar) Control.Controls["toolbar"]).ToolBarType=NntpApp.controls.ToolBarType.Toolbox;
			((NntpApp.controls.XToolbar) Control.Controls["toolbar"]).WXSmartFitFormAfterClick=smartFitStrategy;
		}
		
		public void AfterCreateControl(Control Control)
		{
			StdDialogButtonSizer buttonSizer = new StdDialogButtonSizer();
			buttonSizer.SetAffirmativeButton(Control.FindControl("buttonOK").WxWidgetsControl);
			buttonSizer.SetCancelButton(Control.FindControl("buttonCancel").WxWidgetsControl);
			buttonSizer.Realize();
			
			Control.WxWidgetsControl.RootContentPane.Sizer.Add(buttonSizer, 0, SizerFlags.Expand | SizerFlags.Left | SizerFlags.Right | SizerFlags.Bottom, 10);
			
			if (smartFitStrategy==true) {
				Control.WxWidgetsControl.SmartFit();
			}
			else
			{
				// The last root sizer item is the button row just added. Width and height are the
				// largest among all children, taken separately: best sizes 500x300 and 620x280
				// give 620x300, and a 40-pixel button row makes 620x340.
				List<SizerItem> sizerItemList = Control.WxWidgetsControl.RootContentPane.Sizer.SizerItems;
				SizerItem lastSizerItem = sizerItemList[sizerItemList.Count-1];
				int buttonSizerHeight = lastSizerItem.CalcMin().Height;
				
				Size size = new Size(-1, -1);
				foreach(Control control in Control.Controls) {
					Size bestSize = control.WxWidgetsControl.BestSize;
					if (bestSize.Width>size.Width) size.Width=bestSize.Width;
					if (bestSize.Height>size.Height) size.Height=bestSize.Height;
				}
				size.Height+=buttonSizerHeight;
				Control.WxWidgetsControl.ClientSize = size;
			}
		}
		
		public void AfterCreateWxWidgetsControl(Control Control)
		{
			Control.WxWidgetsControl.MinSize = new Size(600,-1);
			Control.WxWidgetsControl.RootContentPane.Sizer = new BoxSizer(Orientation.Vertical);
		}
	}
}
