/*
 * Before native creation, marks the customized UserControl so that its wx control is created as a
 * scrollable window.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using NntpApp;
using NntpApp.util;
using wx;

namespace wxNntpWindows.util.layout
{	
	[CustomizationAttribute(typeof(NntpApp.util.layout.LayoutControl))]
	public class LayoutControl : IBeforeCreateControl
	{
		public LayoutControl() {}
		
		public void BeforeCreateControl(Control Control)
		{
			(Control as UserControl).WxCreateScrollable=true;
		}
	}
}
