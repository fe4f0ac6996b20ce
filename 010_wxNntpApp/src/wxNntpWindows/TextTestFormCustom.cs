/*
 * Lays out the text test form. Both labels in frame are made multiline before creation and again
 * in Layout. Frame is then added to the root sizer and given its own vertical sizer stacking label
 * above label2, with zero proportion, flags and border.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using NntpApp;
using wx;

namespace wxNntpWindows
{
	[CustomizationAttribute(typeof(NntpApp.forms.TextTestForm))]
	public class TextTestFormCustom : ILayout, IBeforeCreateControl
	{
		public TextTestFormCustom() {}
		
		public void BeforeCreateControl(Control Control)
		{
			Control frame=Control.Controls["frame"] as Control;
			
			((Label)frame.Controls["label"]).WXMultiline=true;
			((Label)frame.Controls["label2"]).WXMultiline=true;
		}
		
		public void Layout(Control Control)
		{
			Sizer rootPanelSizer = Control.WxWidgetsControl.RootContentPane.Sizer;
			
			Control frame=Control.Controls["frame"] as Control;
			
			((Label)frame.Controls["label"]).WXMultiline=true;
			((Label)frame.Controls["label2"]).WXMultiline=true;

			rootPanelSizer.Add(((Control) frame).WxWidgetsControl);
			
			BoxSizer frameBehaviorSizer = new BoxSizer(Orientation.Vertical);
			((Control) frame).WxWidgetsControl.Sizer=frameBehaviorSizer;
			
			frameBehaviorSizer.Add(((Control) frame).Controls["label"].WxWidgetsControl, 0, 0, 0);
			frameBehaviorSizer.Add(((Control) frame).Controls["label2"].WxWidgetsControl, 0, 0, 0);
		}
	}
}
