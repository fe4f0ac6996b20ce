/*
 * Arranges the file download dialog with wxWidgets sizers. Layout fills the root content pane's
 * sizer from top to bottom with a heading label, a grid of file details, a group box holding two
 * stacked option controls, and an OK/Cancel button row. AfterCreateControl then sizes the form to
 * fit that arrangement.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using wx;

using NntpApp.forms;
namespace wxNntpApp.forms
{
  [Customization(typeof(DownloadFileForm))]
  public class DownloadFileFormCustomization : ILayout, IAfterCreateControl
  {
    public void Layout(Control Control)
    {
      wx.Sizer sizer = Control.WxWidgetsControl.RootContentPane.Sizer;
      sizer.Add(Control.Controls["label1"].WxWidgetsControl, 0, SizerFlags.wxTOP | SizerFlags.wxLEFT | SizerFlags.wxRIGHT, 10);

      // FlexGridSizer(3, 2, 10, 8) has three rows and two columns, with 10 pixels between rows and
      // 8 between columns; cells fill left to right, so each pair of Add calls below makes one
      // row: icon and name, extension label and type, then size and its label.
      wx.FlexGridSizer fgSizer = new wx.FlexGridSizer(3, 2, 10, 8);
      sizer.Add(fgSizer, 0, SizerFlags.wxTOP | SizerFlags.wxBOTTOM | SizerFlags.wxRIGHT | SizerFlags.wxLEFT, 10);

      wx.Sizer sizerHorizontal = new BoxSizer(Orientation.wxHORIZONTAL);

      fgSizer.Add(Control.Controls["fileicon"].WxWidgetsControl, 0, SizerFlags.wxALIGN_RIGHT, 0);
      fgSizer.Add(Control.Controls["filename"].WxWidgetsControl, 1, SizerFlags.wxALIGN_CENTER_VERTICAL);

      fgSizer.Add(Control.Controls["label2"].WxWidgetsControl, 0, SizerFlags.wxALIGN_RIGHT, 0);

      sizerHorizontal = new BoxSizer(Orientation.wxHORIZONTAL);
      sizerHorizontal.Add(Control.Controls["labelExtension"].WxWidgetsControl, 0, SizerFlags.wxRIGHT, 10);
      sizerHorizontal.Add(Control.Controls["type"].WxWidgetsControl);
      fgSizer.Add(sizerHorizontal);

      fgSizer.Add(Control.Controls["size"].WxWidgetsControl, 0, SizerFlags.wxALIGN_RIGHT, 0);
      fgSizer.Add(Control.Controls["labelSize"].WxWidgetsControl);

      Control groupbox = Control.Controls["groupBox1"];
      sizerHorizontal = new BoxSizer(Orientation.wxVERTICAL);
      sizerHorizontal.Add(groupbox.Controls["openFile"].WxWidgetsControl, 0, SizerFlags.wxBOTTOM, 10);
      sizerHorizontal.Add(groupbox.Controls["saveDisk"].WxWidgetsControl);
      // The inner vertical sizer goes into the group box's own sizer with proportion 1 and a
      // 10-pixel border on every side, which keeps both controls inside the box frame.
      groupbox.WxWidgetsControl.Sizer.Add(sizerHorizontal, 1, SizerFlags.wxBOTTOM | SizerFlags.wxTOP | SizerFlags.wxRIGHT | SizerFlags.wxLEFT, 10);
      sizer.Add(groupbox.WxWidgetsControl, 0, SizerFlags.wxTOP | SizerFlags.wxRIGHT | SizerFlags.wxLEFT, 10);

      wx.StdDialogButtonSizer buttonSizer = new wx.StdDialogButtonSizer();
      buttonSizer.SetAffirmativeButton((wx.Button)Control.Controls["buttonOK"].WxWidgetsControl);
      buttonSizer.SetCancelButton((wx.Button)Control.Controls["buttonCancel"].WxWidgetsControl);
      // Realize runs after both buttons are assigned so the standard sizer can place them before
      // the row is added with full width.
      buttonSizer.Realize();
      sizer.Add(buttonSizer, 0, SizerFlags.wxALL | SizerFlags.wxEXPAND, 10);       
    }

    /// <summary>
    /// Fit shrinks or grows the form to the sizers built in Layout; the cast expects the control to
    /// be a Form.
    /// </summary>
    public void AfterCreateControl(Control Control)
    {
      (Control as Form).Fit();
    }

  }
}
