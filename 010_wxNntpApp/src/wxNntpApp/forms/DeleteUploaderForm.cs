/*
 * Lays out the delete uploader dialog in its root content pane. The uploader text box goes on top,
 * and a right-aligned row holds the Delete and Cancel buttons. The window is then fitted to this
 * content.
 */
using System.Windows.Forms.Customization;
using System.Windows.Forms;

namespace wxNntpApp.forms {
	[CustomizationAttribute(typeof (NntpApp.forms.DeleteUploaderForm))]
	public class DeleteUploaderForm: ILayout {
		public DeleteUploaderForm() {}
	
		public void Layout(Control Control) {
			wx.Sizer sizer = Control.WxWidgetsControl.RootContentPane.Sizer;
			sizer.Add(Control.Controls["textBoxUploader"].WxWidgetsControl, 0, wx.SizerFlags.Left | wx.SizerFlags.Right | wx.SizerFlags.Top, 10);

            {
                wx.Sizer sizer2 = new wx.BoxSizer(wx.Orientation.Horizontal);
                sizer2.Add(Control.Controls["buttonDelete"].WxWidgetsControl, 0, wx.SizerFlags.Right, 10);
                sizer2.Add(Control.Controls["buttonCancel"].WxWidgetsControl);
                // AlignRight keeps the button row at the right edge, with a 10-pixel border on
                // every side.
                sizer.Add(sizer2, 0, wx.SizerFlags.AlignRight | wx.SizerFlags.All, 10);
            }
			// Fit runs after every item is added, so the dialog shrinks or grows to the sizer's
			// computed minimum.
			Control.WxWidgetsControl.Fit();
		}
	}
}
