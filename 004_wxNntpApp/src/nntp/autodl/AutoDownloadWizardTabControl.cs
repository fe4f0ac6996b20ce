/*
 * Lay out the automatic download screens. These are a tab with a toolbar, a table and an inner tab
 * strip; a rename dialog whose name box is widened; a folder configuration dialog with a table
 * beside an edit column above a button row; the wizard selection panel with a progress row over
 * two tables; and an info dialog. Most classes append to the sizer the control already owns.
 * ChangeDownloadNameForm instead leaves arrangement to its DialogFitSimpleArrangement base and
 * only changes a size before creation.
 */
using NntpApp;
using NntpApp.nntp;
using NntpApp.nntp.autodl;
using NntpApp.util;
using wx;
// let CustomizationAttribute work
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using CheckBox = System.Windows.Forms.CheckBox;
using Control = System.Windows.Forms.Control;
using Label = System.Windows.Forms.Label;
using ListView = System.Windows.Forms.ListView;
using Orientation = wx.Orientation;
using TextBox = System.Windows.Forms.TextBox;

namespace wxNntpApp.nntp.autodl
{
	[CustomizationAttribute(typeof (NntpApp.nntp.autodl.AutoDownloadTab))]
	public class AutoDownloadTab : ILayout, IBeforeCreateControl
	{
		public void BeforeCreateControl(Control Control)
		{
			// The inner tab control is flagged with RequiresMinHeight before creation. Layout
			// gives it proportion 0, so only the table (proportion 1) grows with the tab.
			Control.Controls["tabControl"].RequiresMinHeight();
		}
		public void Layout(Control Control)
		{
			Sizer mainSizer = Control.WxWidgetsControl.Sizer;
			mainSizer.Add(Control.Controls["toolbar"].WxWidgetsControl, 0, SizerFlags.wxLEFT | SizerFlags.wxRIGHT, 10);
			mainSizer.Add(Control.Controls["table"].WxWidgetsControl, 1, SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxEXPAND, 10);
			mainSizer.Add(Control.Controls["tabControl"].WxWidgetsControl, 0, SizerFlags.wxALL | SizerFlags.wxEXPAND, 10);
		}
	}

	[CustomizationAttribute(typeof (NntpApp.nntp.autodl.ChangeDownloadNameForm))]
	public class ChangeDownloadNameForm : System.Windows.Forms.Customization.SimpleArrangement.DialogFitSimpleArrangement, IBeforeCreateControl
	{
		public void BeforeCreateControl(Control Control)
		{
			Control control = Control.FindControl("textBoxName");
			System.Drawing.Size size = control.Size;
			// This widens the name box by half its width, using integer division: 150 becomes 225
			// and 151 becomes 226. Size is a struct, so the changed copy must be written back
			// through control.Size.
			size.Width += size.Width / 2;
			control.Size = size;
		}
	}

	[CustomizationAttribute(typeof (NntpApp.nntp.autodl.ConfigFoldersForm))]
	public class ConfigFoldersForm : ILayout
	{
		public void Layout(Control Control)
		{
			Sizer sizer = Control.WxWidgetsControl.Sizer;
			Sizer mainSizer = new BoxSizer(Orientation.wxHORIZONTAL);
			// The table has proportion 1 in the horizontal row, so extra width goes to it while
			// the edit column keeps its natural width.
			mainSizer.Add(Control.Controls["table"].WxWidgetsControl, 1, SizerFlags.wxEXPAND);
			Sizer rightSizer = new BoxSizer(Orientation.wxVERTICAL);
			rightSizer.Add(Control.Controls["labelName"].WxWidgetsControl, 0, SizerFlags.wxBOTTOM, 10);
			rightSizer.Add(Control.Controls["textBoxName"].WxWidgetsControl, 0, SizerFlags.wxBOTTOM, 10);
			rightSizer.Add(Control.Controls["labelFolder"].WxWidgetsControl, 0, SizerFlags.wxBOTTOM, 10);
			rightSizer.Add(Control.Controls["textBoxFolder"].WxWidgetsControl, 0, SizerFlags.wxBOTTOM, 10);
			rightSizer.Add(Control.Controls["linkLabelSelect"].WxWidgetsControl, 0, SizerFlags.wxBOTTOM, 10);
			mainSizer.Add(rightSizer, 0, SizerFlags.wxLEFT, 10);
			// The row has proportion 1 in the outer sizer, so extra height also goes to the table
			// and edit column, and the button row below stays fixed.
			sizer.Add(mainSizer, 1, SizerFlags.wxEXPAND | SizerFlags.wxTOP | SizerFlags.wxLEFT | SizerFlags.wxRIGHT, 10);
			
			Sizer okSizer = new BoxSizer(Orientation.wxHORIZONTAL);
			okSizer.Add(Control.Controls["buttonNew"].WxWidgetsControl, 0, SizerFlags.wxRIGHT, 10);
			okSizer.Add(Control.Controls["buttonDelete"].WxWidgetsControl);
			// The stretch spacer keeps New and Delete on the left and pushes OK and Cancel to the
			// right edge.
			okSizer.AddStretchSpacer(1);
			okSizer.Add(Control.Controls["buttonOK"].WxWidgetsControl, 0, SizerFlags.wxRIGHT, 10);
			okSizer.Add(Control.Controls["buttonCancel"].WxWidgetsControl);
			sizer.Add(okSizer, 0, SizerFlags.wxEXPAND | SizerFlags.wxALL, 10);
		}
	}

	[CustomizationAttribute(typeof (NntpApp.nntp.autodl.DownloadWizardSelectPanel))]
	public class DownloadWizardSelectPanel : ILayout
	{
		public void Layout(Control Control)
		{
			AppLog.Log("(customization) DownloadWizardSelectPanel.layout");

			Sizer sizer = Control.WxWidgetsControl.Sizer;

			Sizer progressSizer = new BoxSizer(Orientation.wxHORIZONTAL);
			progressSizer.Add(Control.Controls["pictureBoxFolder"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL | SizerFlags.wxRIGHT, 10);
			progressSizer.Add(Control.Controls["comboBoxFolder"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL | SizerFlags.wxRIGHT, 20);
			progressSizer.Add(Control.Controls["buttonDownload"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL | SizerFlags.wxRIGHT, 20);
			progressSizer.Add(Control.Controls["labelSize"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL | SizerFlags.wxRIGHT, 10);
			// This spacer pushes the progress label, bar and icon against the right edge.
			progressSizer.AddStretchSpacer(1);
			progressSizer.Add(Control.Controls["labelProgress"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL | SizerFlags.wxRIGHT, 10);
			// wxRESERVE_SPACE_EVEN_IF_HIDDEN keeps the slots of the progress bar and icon while
			// they are hidden. Showing or hiding them therefore does not shift the controls to
			// their left.
			progressSizer.Add(Control.Controls["progressBar"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL | SizerFlags.wxRESERVE_SPACE_EVEN_IF_HIDDEN | SizerFlags.wxRIGHT, 10);
			progressSizer.Add(Control.Controls["pictureBoxProgress"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL | SizerFlags.wxRESERVE_SPACE_EVEN_IF_HIDDEN);
			sizer.Add(progressSizer, 0, SizerFlags.wxTOP | SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxEXPAND, 10);

			// Both tables have proportion 1, so they split the extra height equally.
			sizer.Add(Control.Controls["tableTasks"].WxWidgetsControl, 1, SizerFlags.wxTOP | SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxEXPAND, 10);
			sizer.Add(Control.Controls["tableFiles"].WxWidgetsControl, 1, SizerFlags.wxALL | SizerFlags.wxEXPAND, 10);

			AppLog.Log("(customization) DownloadWizardSelectPanel.layout exit");
		}
	}

	[CustomizationAttribute(typeof (NntpApp.nntp.autodl.InfoNoParForm))]
	public class InfoNoParForm : ILayout, IBeforeCreateControl
	{
		/// <summary>
		/// The label wraps at the client width less 40, the same as in the audio info dialogs.
		/// </summary>
		public void BeforeCreateControl(Control Control)
		{
			((ILabel) Control.Controls["labelInfo"]).LineWidth = Control.ClientSize.Width - 40;
		}
		public void Layout(Control Control)
		{
			wx.Sizer sizer = Control.WxWidgetsControl.Sizer;
			sizer.Add(Control.Controls["labelInfo"].WxWidgetsControl, 0, SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP, 10);
			wx.Sizer okSizer = new wx.BoxSizer(wx.Orientation.wxHORIZONTAL);
			okSizer.Add(Control.Controls["checkBoxIgnore"].WxWidgetsControl, 0, wx.SizerFlags.wxALIGN_CENTER_VERTICAL);
			okSizer.AddStretchSpacer(1);
			okSizer.Add(Control.Controls["buttonOK"].WxWidgetsControl, 0, wx.SizerFlags.wxALIGN_CENTER_VERTICAL);
			sizer.Add(okSizer, 0, SizerFlags.wxEXPAND | wx.SizerFlags.wxALL, 10);

			// Fit sizes the dialog to the minimum needed by the label and the button row.
			Control.WxWidgetsControl.Fit();
		}
	}
}
