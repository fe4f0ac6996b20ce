using System.Windows.Forms;
using System.Windows.Forms.Customization;
using wx;
using NntpApp.forms;


namespace wxNntpApp.forms
{
  /// <summary>
  /// Sets up the image viewer for full-screen viewing: a top bar with controls over a black area.
  /// </summary>
  [Customization(typeof(ImageViewer))]
  public class ImageViewerCustomization : ILayout, IBeforeShowForm, IBeforeCreateControl, IResumeLayout
  {

    public void BeforeCreateControl(Control Control)
    {

      PictureBox control = (PictureBox)Control.Controls["pictureBox"];
      // Lets the picture box be placed by location instead of by a sizer.
      control.WxCanSetLocation = true;
      control.ContextMenu = Control.ContextMenu;

      /* Set style flags for full screen view */
      (Control as Form).FormBorderStyle = FormBorderStyle.Sizable;

      (Control as Form).FormMaximizeMethod = FormMaximizeMethod.FullScreen;
    }

    public void Layout(Control Control)
    {
      // Keeps the viewer at least 350 by 350 px so the top bar stays usable.
      Control.WxWidgetsControl.MinSize = new System.Drawing.Size(350, 350);

      /* use full client area of form 
       * Do not use form control.
       */
      wx.Sizer sizer = Control.WxWidgetsControl.RootContentPane.Sizer;

      /* add top bar panel */
      Control panel = Control.Controls["topPanel"];
      wx.Sizer panelSizer = panel.WxWidgetsControl.Sizer;
      (panelSizer as wx.BoxSizer).Orientation = Orientation.wxHORIZONTAL;

      // 3 px spacer keeps the close button off the left edge.
      panelSizer.AddSpacer( 3);

      /* add close button */
      panelSizer.Add(panel.Controls["closeButton"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL | SizerFlags.wxRESERVE_SPACE_EVEN_IF_HIDDEN);
      panelSizer.AddSpacer(20);

      /* add toolbar */
      panelSizer.Add(panel.Controls["toolbar"].WxWidgetsControl);
      
      panelSizer.AddSpacer(10);
      panelSizer.Add(panel.Controls["pictureBoxProgress"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL | SizerFlags.wxRIGHT | SizerFlags.wxRESERVE_SPACE_EVEN_IF_HIDDEN, 10);
      panelSizer.Add(panel.Controls["labelInfo"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL | SizerFlags.wxRIGHT, 10);

      // Expands across the width so the top bar's background spans the form.
      sizer.Add(panel.WxWidgetsControl, 0, SizerFlags.wxEXPAND);

      /* Divider is right underneath top panel */
      sizer.Add(Control.Controls["hDividerControl"].WxWidgetsControl, 0, SizerFlags.wxEXPAND);
      
      /* Make top part background same as form */
      panel.WxWidgetsControl.BackgroundColour = Control.WxWidgetsControl.BackgroundColour;

      /* The rest is black like Image Control */
      Control.WxWidgetsControl.BackgroundColour = Colour.wxBLACK;
    }

    /// <summary>
    /// Lays out again before each showing.
    /// </summary>
    public void BeforeShowForm(Form Form, bool IsShownFirstTime)
    {
      ResumeLayout(Form);
    }


    /// <summary>
    /// lays out the form again
    /// </summary>
    public void ResumeLayout(Control Control)
    {
      // Returns early before the native window exists.
      if (Control.WxWidgetsControl == null)
        return;

      bool isFullScreen = ((wx.TopLevelWindow)Control.WxWidgetsControl).IsFullScreen || ((wx.TopLevelWindow)Control.WxWidgetsControl).Maximized;

      // Layout and then Refresh, so the new positions are painted.
      Control.WxWidgetsControl.Layout();
      Control.Refresh();
    }
  }
}
