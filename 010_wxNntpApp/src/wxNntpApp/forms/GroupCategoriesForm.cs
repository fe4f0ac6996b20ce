/*
 * Arranges the group categories dialog for wx. BeforeCreateControl widens the form, sizes the
 * filter box and caps the icon box width. Layout then places the categories table beside the frame
 * panel and arranges the panel's controls in rows above the selection table. It ends with a
 * standard button row holding New, Delete, Cancel and OK.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using wx;
using NntpApp;

namespace wxNntpApp.forms
{
	[CustomizationAttribute(typeof(NntpApp.forms.GroupCategoriesForm))]
	public class GroupCategoriesForm : IBeforeCreateControl, ILayout
	{
		public GroupCategoriesForm() {}
		
		public void BeforeCreateControl(Control Control)
		{
			Control.Controls["tableCategories"].RequiresMinWidth();
			// Adds 100 to the client width, so 400 becomes 500, and keeps the height.
			Control.ClientSize = new Size(Control.ClientSize.Width+100, Control.ClientSize.Height);
			
			// The filter box gets the default size, and the icon box is allowed a maximum size and
			// capped at 50 wide, with -1 leaving its height free.
			Control panel=Control.Controls["panelFrame"] as Control;
			
			(panel.Controls["comboBoxFilter"] as Control).Size=Control.DefaultSize;
			(panel.Controls["comboBoxIcon"] as Control).WxCanSetMaximumSize=true;
			(panel.Controls["comboBoxIcon"] as Control).MaximumSize=new Size(50,-1);
		}
		
		public void Layout(Control Control)
		{
			Control panel=Control.Controls["panelFrame"] as Control;
			
			Sizer vertSizer = new BoxSizer(Orientation.Vertical);
			Control.WxWidgetsControl.Sizer = vertSizer;
			
			Sizer horzSizer = new BoxSizer(Orientation.Horizontal);
				// The table keeps its width (proportion 0) while the panel takes all extra width;
				// the row itself takes all extra height.
				horzSizer.Add(Control.Controls["tableCategories"].WxWidgetsControl, 0, SizerFlags.Expand | SizerFlags.Right, 10);
				horzSizer.Add(panel.WxWidgetsControl, 1, SizerFlags.Expand, 0);
			vertSizer.Add(horzSizer, 1, SizerFlags.Expand | SizerFlags.Left | SizerFlags.Right | SizerFlags.Top, 10);
			
			ArrangeControlsInPanel(panel);
			
			// New and Delete go in as ordinary items with a 6-pixel margin; Realize then places
			// Cancel and OK in the platform's order, after both are set.
			StdDialogButtonSizer buttonSizer = new StdDialogButtonSizer();
			buttonSizer.AddSpacer(6);
			buttonSizer.Add(Control.Controls["buttonNew"].WxWidgetsControl,0, SizerFlags.AlignCenterHorizontal | SizerFlags.AlignCenterVertical | SizerFlags.Left | SizerFlags.Right, 6);
			buttonSizer.Add(Control.Controls["buttonDelete"].WxWidgetsControl,0, SizerFlags.AlignCenterHorizontal | SizerFlags.AlignCenterVertical | SizerFlags.Left | SizerFlags.Right, 6);
			buttonSizer.SetCancelButton(Control.Controls["buttonCancel"].WxWidgetsControl);
			buttonSizer.SetAffirmativeButton(Control.Controls["buttonOK"].WxWidgetsControl);
			buttonSizer.Realize();
			
			vertSizer.Add(buttonSizer, 0, SizerFlags.Expand, 0);
		}
		
		private void ArrangeControlsInPanel(Control Panel)
		{
			Sizer panelLayoutBehavior = new BoxSizer(Orientation.Vertical);
			Panel.WxWidgetsControl.Sizer=panelLayoutBehavior;
			
			Sizer topSizer = new BoxSizer(Orientation.Horizontal);
			topSizer.AddSpacer(10);
			topSizer.Add(Panel.Controls["labelName"].WxWidgetsControl, 0, SizerFlags.Right | SizerFlags.AlignCenterVertical, 0);
			topSizer.AddSpacer(10);
			topSizer.Add(Panel.Controls["textBoxName"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical, 0);
			// The stretch spacer pushes the icon label and box to the right edge.
			topSizer.AddStretchSpacer(20);
			topSizer.Add(Panel.Controls["labelFolderTypeIcon"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical, 0);
			topSizer.AddSpacer(10);
			topSizer.Add(Panel.Controls["comboBoxIcon"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical, 0);
			panelLayoutBehavior.Add(topSizer, 0, SizerFlags.Expand | SizerFlags.Left | SizerFlags.Right | SizerFlags.Top, 0);
			// A fixed 20 by 20 spacer separates the top row from the filter row.
			panelLayoutBehavior.Add(20, 20);
			
			Sizer middleSizer = new BoxSizer(Orientation.Horizontal);
			middleSizer.Add(Panel.Controls["labelFilter"].WxWidgetsControl, 0, SizerFlags.Right | SizerFlags.AlignCenterVertical, 0);
			middleSizer.AddSpacer(10);
			middleSizer.Add(Panel.Controls["comboBoxFilter"].WxWidgetsControl, 0, SizerFlags.Right, 0);
			middleSizer.AddSpacer(20);
			middleSizer.Add(Panel.Controls["buttonDownloadList"].WxWidgetsControl, 0, SizerFlags.AlignCenterHorizontal | SizerFlags.AlignCenterVertical | SizerFlags.Left | SizerFlags.Right, 6);
			// A zero-size spacer with proportion 1 absorbs spare width, pushing the search label
			// and field to the right.
			middleSizer.Add(0, 0, 1, SizerFlags.Expand, 0);
			middleSizer.Add(Panel.Controls["labelSearch"].WxWidgetsControl, 0, SizerFlags.Right | SizerFlags.AlignCenterVertical, 0);
			middleSizer.AddSpacer(10);
			middleSizer.Add(Panel.Controls["searchTextControl"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical, 0);
			panelLayoutBehavior.Add(middleSizer, 0, SizerFlags.Expand | SizerFlags.Left | SizerFlags.Right | SizerFlags.Top, 10);
			
			(Panel.Controls["tableSelect"] as Control).WxWidgetsControl.MinSize=new Size(1,1);
			panelLayoutBehavior.Add((Panel.Controls["tableSelect"] as Control).WxWidgetsControl, 1, SizerFlags.Expand | SizerFlags.Left | SizerFlags.Right | SizerFlags.Top, 0);
		}
	}
}
