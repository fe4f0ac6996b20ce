/*
 * Layout expects the control to already have a sizer and only adds the toolbar child to it.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;


using NntpCore;
using NntpCore.Utility;
using NntpCore.Compression;
using System.Resources;

namespace wxNntpApp.forms
{
	[CustomizationAttribute(typeof(NntpApp.controls.ImageButtonBar))]
	public class ImageButtonBar : ILayout {

		public ImageButtonBar() {

		}

		public void Layout(Control Control) {
			Control.WxWidgetsControl.Sizer.Add(Control.Controls["toolbar"].WxWidgetsControl);
		}
	}
}
