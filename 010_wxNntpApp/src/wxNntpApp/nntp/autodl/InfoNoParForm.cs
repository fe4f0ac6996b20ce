/*
 * Lays out an information dialog. Before creation, the label wraps at 40 pixels less than the
 * client width, so 400 gives 360. Layout stacks the label over a row with the checkbox on the left
 * and OK pushed right by a stretch spacer, then Fit sizes the window to the sizer.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using NntpApp;
using wx;

namespace wxNntpApp.nntp.autodl
{
	[CustomizationAttribute(typeof(NntpApp.wizard.InfoNoParForm))]
	public class InfoNoParForm: ILayout, IBeforeCreateControl
	{
		public InfoNoParForm() {}
		
		public void BeforeCreateControl(Control Control)
		{
			ILabel label = Control.Controls["labelInfo"] as ILabel;
			label.LineWidth = Control.ClientSize.Width-40;
		}
		
		public void Layout(Control Control)
		{
			Sizer verticalSizer = Control.WxWidgetsControl.RootContentPane.Sizer;
			
			verticalSizer.Add(Control.Controls["labelInfo"].WxWidgetsControl, 0, SizerFlags.Left | SizerFlags.Right | SizerFlags.Top, 10);
			
			Sizer horizontalSizer = new BoxSizer(Orientation.Horizontal);
			horizontalSizer.Add(Control.Controls["checkBoxIgnore"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical);
			horizontalSizer.AddStretchSpacer(1);
			horizontalSizer.Add(Control.Controls["buttonOK"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical);
			verticalSizer.Add(horizontalSizer, 0, SizerFlags.Expand | SizerFlags.All, 10);
			
			Control.WxWidgetsControl.Fit();
		}
	}
}
