/*
 * Builds the additional folder dialog layout from scratch. It replaces the root pane's sizer,
 * places a label, then a row with the type table on the left and a column of folder options on the
 * right. Standard OK and Cancel buttons go at the bottom, and the dialog is fitted to this
 * content.
 */
using System.Windows.Forms.Customization;
using System.Windows.Forms.Customization.SimpleArrangement;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.nntp.config;

namespace wxNntpWindows.nntp.config
{
	[Customization(typeof(NntpApp.nntp.config.AdditionalFolderConfigForm))]
	public class AdditionalFolderConfigForm: ILayout
	{
		public void Layout(Control Control)
		{
			wx.Sizer Sizer = new wx.BoxSizer(wx.Orientation.Vertical);
			// The new sizer is attached before items are added, replacing any sizer the root pane
			// had.
			Control.WxWidgetsControl.RootContentPane.Sizer = Sizer;

			Sizer.Add(Control.Controls["label1"].WxWidgetsControl, 0, wx.SizerFlags.Top | wx.SizerFlags.Right | wx.SizerFlags.Left, 10);
			wx.Sizer InnerSizer = new wx.BoxSizer(wx.Orientation.Horizontal);

			Control TypeConfigTable = Control.Controls["tableTypeConfig"];
			// Setting MinSize from InitialSize stops the sizer from shrinking the table below its
			// design size when the dialog is fitted.
			TypeConfigTable.WxWidgetsControl.MinSize = TypeConfigTable.InitialSize;
			InnerSizer.Add(TypeConfigTable.WxWidgetsControl, 0, wx.SizerFlags.Expand | wx.SizerFlags.Right, 10);

			wx.Sizer RightSizer = new wx.BoxSizer(wx.Orientation.Vertical);
			RightSizer.Add(Control.Controls["checkBoxFolder"].WxWidgetsControl, 0, wx.SizerFlags.Bottom, 10);
			wx.Sizer PathSizer = new wx.BoxSizer(wx.Orientation.Horizontal);
			PathSizer.Add(Control.Controls["textBoxPath"].WxWidgetsControl, 0, wx.SizerFlags.Right, 10);
			PathSizer.Add(Control.Controls["linkLabelBrowse"].WxWidgetsControl);
			RightSizer.Add(PathSizer, 0, wx.SizerFlags.Bottom, 10);
			RightSizer.Add(Control.Controls["checkBoxSubNewsgroups"].WxWidgetsControl, 0, wx.SizerFlags.Bottom, 10);
			RightSizer.Add(Control.Controls["checkBoxSubGarnefen"].WxWidgetsControl);
			InnerSizer.Add(RightSizer);
			Sizer.Add(InnerSizer, 0, wx.SizerFlags.Top | wx.SizerFlags.Right | wx.SizerFlags.Left, 10);

			// StdDialogButtonSizer positions the OK and Cancel buttons in the platform's standard
			// order. Realize must run after both buttons are set, or they are not arranged.
			wx.StdDialogButtonSizer ButtonSizer = new wx.StdDialogButtonSizer();
			ButtonSizer.SetAffirmativeButton(Control.Controls["buttonOK"].WxWidgetsControl);
			ButtonSizer.SetCancelButton(Control.Controls["buttonCancel"].WxWidgetsControl);
			ButtonSizer.Realize();
			Sizer.Add(ButtonSizer, 0, wx.SizerFlags.Expand | wx.SizerFlags.All, 10);
			// Fit sizes the dialog to the sizers' minimum, which includes the table's MinSize set
			// above.
			Control.WxWidgetsControl.Fit();
		}
	}
}
