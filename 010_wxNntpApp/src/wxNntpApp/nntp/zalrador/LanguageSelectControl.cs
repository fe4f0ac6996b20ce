/*
 * Gives the control a new vertical sizer holding only its toolbar, added with default proportion,
 * flags and border.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using NntpApp.controls;
using wx;
using NntpApp;

namespace wxNntpApp.nntp.zalrador
{
	[CustomizationAttribute(typeof(NntpApp.controls.LanguageSelectControl))]
	public class LanguageSelectControl: ILayout
	{
		public void Layout(Control Control)
		{
			Sizer vertSizer = new BoxSizer(Orientation.Vertical);
			vertSizer.Add(Control.Controls["toolbar"].WxWidgetsControl);
			Control.WxWidgetsControl.Sizer = vertSizer;
		}
	}
}
