/*
 * Builds the additional-folder dialog's layout. A vertical main sizer holds a label, then a row
 * with a type table and a settings column, then a standard OK/Cancel button row. The settings
 * column holds a folder checkbox, a path box with a browse link, and two more checkboxes. Children
 * are found by name, and the window is fitted to the finished sizer.
 */
using System.Windows.Forms.Customization;
using NntpApp.nntp.config;
using wx;
using System.Windows.Forms;
using Control = System.Windows.Forms.Control;

namespace wxNntpWindows.nntp.config
{
    [Customization(typeof(NntpApp.nntp.config.AdditionalFolderConfigForm))]
    public class AdditionalFolderConfigForm : ILayout
    {
        public void Layout(Control Control)
        {

            // The main sizer is created here and replaces any sizer the form already had.
            BoxSizer sizerMain = new BoxSizer(wx.Orientation.wxVERTICAL);
            Control.WxWidgetsControl.Sizer = sizerMain;

            sizerMain.Add(Control.Controls["label1"].WxWidgetsControl, 0,
                SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP,
                10);

            wx.Sizer hSizerMain = new BoxSizer(wx.Orientation.wxHORIZONTAL);
            Control ctrl = Control.Controls["tableTypeConfig"];
            // The table's minimum size is set to its initial size so the sizer never squeezes it
            // below that.
            ctrl.WxWidgetsControl.MinSize = ctrl.InitialSize;
            hSizerMain.Add(ctrl.WxWidgetsControl, 0,
                SizerFlags.wxRIGHT | SizerFlags.wxEXPAND,
                10);

            wx.Sizer sizerConfig = new BoxSizer(wx.Orientation.wxVERTICAL);
            sizerConfig.Add(Control.Controls["checkBoxFolder"].WxWidgetsControl, 0,
                SizerFlags.wxBOTTOM,
                10);

            wx.Sizer sizerTextFolder = new BoxSizer(wx.Orientation.wxHORIZONTAL);
            // The path text box gets a 10-pixel right margin to separate it from the browse link
            // beside it.
            sizerTextFolder.Add(Control.Controls["textBoxPath"].WxWidgetsControl, 0,
                SizerFlags.wxRIGHT,
                10);
            sizerTextFolder.Add(Control.Controls["linkLabelBrowse"].WxWidgetsControl);
            sizerConfig.Add(sizerTextFolder, 0,
                SizerFlags.wxBOTTOM,
                10);
            sizerConfig.Add(Control.Controls["checkBoxSubNewsgroups"].WxWidgetsControl, 0,
                SizerFlags.wxBOTTOM,
                10);
            sizerConfig.Add(Control.Controls["checkBoxSubGarnefen"].WxWidgetsControl);

            hSizerMain.Add(sizerConfig);

            sizerMain.Add(hSizerMain, 0, SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP,
                10);

            wx.StdDialogButtonSizer standardSizerButtons = new StdDialogButtonSizer();
            // The casts assume both button children were created as wx.Button widgets. Realize
            // then arranges them in the platform's standard dialog order.
            standardSizerButtons.SetAffirmativeButton((wx.Button)Control.Controls["buttonOK"].WxWidgetsControl);
            standardSizerButtons.SetCancelButton((wx.Button)Control.Controls["buttonCancel"].WxWidgetsControl);
            standardSizerButtons.Realize();

            sizerMain.Add(
                standardSizerButtons, 0,
                SizerFlags.wxEXPAND | SizerFlags.wxALL, 10);

            // Fit runs after every sizer is filled, so the window is sized to the whole layout.
            Control.WxWidgetsControl.Fit();
        }
    }
}
