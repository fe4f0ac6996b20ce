/*
 * Lays out the file download dialog as a vertical stack: a heading label, then rows for the file
 * icon and name, the type, and the size. Below those comes the group box with the open and save
 * options, and then the standard OK/Cancel row. Each part gets 10-pixel top, left and right
 * margins. Only the button row also gets a bottom margin, which closes off the dialog.
 */
using wx;
using System.Windows.Forms.Customization;
using System.Windows.Forms;

namespace wxNntpApp.forms
{
    [Customization(typeof(NntpApp.forms.DownloadFileForm))]
    public class DownloadFileForm : ILayout
    {
        public DownloadFileForm() { }
        public void Layout(Control Control)
        {
            Sizer sizer = Control.WxWidgetsControl.Sizer;

            sizer.Add(Control.Controls["label1"].WxWidgetsControl, 0, SizerFlags.wxTOP | SizerFlags.wxLEFT | SizerFlags.wxRIGHT, 10);
            
            Sizer nameSizer = new BoxSizer(Orientation.wxHORIZONTAL);
            nameSizer.Add(Control.Controls["fileicon"].WxWidgetsControl, 0, SizerFlags.wxRIGHT, 10);
            nameSizer.Add(Control.Controls["filename"].WxWidgetsControl);
            sizer.Add(nameSizer, 0, SizerFlags.wxTOP | SizerFlags.wxLEFT | SizerFlags.wxRIGHT, 10);

            Sizer typeSizer = new BoxSizer(Orientation.wxHORIZONTAL);
            typeSizer.Add(Control.Controls["label2"].WxWidgetsControl, 0, SizerFlags.wxRIGHT, 10);
            typeSizer.Add(Control.Controls["labelExtension"].WxWidgetsControl, 0, SizerFlags.wxRIGHT, 10);
            typeSizer.Add(Control.Controls["type"].WxWidgetsControl);
            sizer.Add(typeSizer, 0, SizerFlags.wxTOP | SizerFlags.wxLEFT | SizerFlags.wxRIGHT, 10);

            Sizer sizeSizer = new BoxSizer(Orientation.wxHORIZONTAL);
            sizeSizer.Add(Control.Controls["size"].WxWidgetsControl, 0, SizerFlags.wxRIGHT, 10);
            sizeSizer.Add(Control.Controls["labelSize"].WxWidgetsControl);
            sizer.Add(sizeSizer, 0, SizerFlags.wxTOP | SizerFlags.wxLEFT | SizerFlags.wxRIGHT, 10);

            Control groupBox = Control.Controls["groupBox1"];
            Sizer openSizer = new BoxSizer(Orientation.wxVERTICAL);
            // The two options are stacked vertically with a 10-pixel gap between them.
            openSizer.Add(groupBox.Controls["openFile"].WxWidgetsControl, 0, SizerFlags.wxBOTTOM, 10);
            openSizer.Add(groupBox.Controls["saveDisk"].WxWidgetsControl);
            // The options sizer goes into the group box's own sizer, not the dialog's, so the
            // group box must already have a sizer.
            groupBox.WxWidgetsControl.Sizer.Add(openSizer, 1, SizerFlags.wxEXPAND|SizerFlags.wxTOP | SizerFlags.wxBOTTOM | SizerFlags.wxLEFT | SizerFlags.wxRIGHT, 10);
            sizer.Add(groupBox.WxWidgetsControl, 0, SizerFlags.wxEXPAND | SizerFlags.wxTOP | SizerFlags.wxLEFT | SizerFlags.wxRIGHT, 10);

            // StdDialogButtonSizer puts OK and Cancel in the platform's usual order. Realize has
            // to be called after both buttons are set, before the sizer is added.
            StdDialogButtonSizer dialogSizer = new StdDialogButtonSizer();
            // The casts require both controls to be wx.Button instances; anything else throws
            // InvalidCastException.
            dialogSizer.SetAffirmativeButton((wx.Button)Control.Controls["buttonOK"].WxWidgetsControl);
            dialogSizer.SetCancelButton((wx.Button)Control.Controls["buttonCancel"].WxWidgetsControl);
            dialogSizer.Realize();
            sizer.Add(dialogSizer, 0, SizerFlags.wxTOP | SizerFlags.wxBOTTOM | SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxEXPAND, 10);
        }
    }
}
