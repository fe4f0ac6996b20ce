/*
 * Lays out an image link label by nesting a new box sizer inside the control's existing wxWidgets
 * sizer and adding the image and label to it. ImagePosition decides both the box orientation and
 * the order of the two widgets. A 3-pixel spacer separates them, and it is added only when an
 * image exists.
 */
using System.Runtime.CompilerServices;

namespace System.Windows.Forms.Customization.Controls
{
  public class ImageLinkLabel
    : ILayout
  {
    public ImageLinkLabel()
    {
    }

    public void Layout(Control Control)
    {
      // The fully qualified name is needed because this layout class is also called
      // ImageLinkLabel; the cast throws if another control type is passed.
      System.Windows.Forms.ImageLinkLabel imageLabel = (System.Windows.Forms.ImageLinkLabel)Control;

      wx.Sizer relativeSizer = imageLabel.WxWidgetsControl.Sizer;

      wx.BoxSizer outerSizer = new wx.BoxSizer(wx.Orientation.wxVERTICAL);
      // Proportion 1 with wxEXPAND lets the inner box fill the space the parent sizer gives it.
      relativeSizer.Add(outerSizer, 1, wx.SizerFlags.wxEXPAND, 5);

      int spacer = 3;

      //Set up the orientation based on the position of the image
      if (imageLabel.ImagePosition == ImagePosition.Left | imageLabel.ImagePosition == ImagePosition.Right)
        outerSizer.Orientation = wx.Orientation.wxHORIZONTAL;

      //Adding the image
      switch (imageLabel.ImagePosition)
      {
        // Left and Top add the image first, while Right and Bottom add the label first, so the
        // image ends up on the named side.
        case ImagePosition.Left:
          if (imageLabel.WxWidgetsImage != null)
          {
            outerSizer.Add(imageLabel.WxWidgetsImage, 0, wx.SizerFlags.wxALIGN_CENTER_VERTICAL | wx.SizerFlags.wxRIGHT, 0);
            outerSizer.AddSpacer(spacer);
          }
            // The label is added even when there is no image, so a label without an image still
            // shows.
            outerSizer.Add(imageLabel.WxWidgetsLabel, 0, wx.SizerFlags.wxALIGN_CENTER_VERTICAL, 0);

            break;

        case ImagePosition.Top:
            if (imageLabel.WxWidgetsImage != null)
            {
              outerSizer.Add(imageLabel.WxWidgetsImage, 0, wx.SizerFlags.wxALIGN_CENTER_HORIZONTAL | wx.SizerFlags.wxBOTTOM, 0);
              outerSizer.AddSpacer(spacer);
            }
            outerSizer.Add(imageLabel.WxWidgetsLabel, 0, wx.SizerFlags.wxALIGN_CENTER_HORIZONTAL, 0);
            break;

        case ImagePosition.Right:
            outerSizer.Add(imageLabel.WxWidgetsLabel, 0, wx.SizerFlags.wxALIGN_CENTER_VERTICAL, 0);
            if (imageLabel.WxWidgetsImage != null)
            {
              outerSizer.AddSpacer(spacer);
              outerSizer.Add(imageLabel.WxWidgetsImage, 0, wx.SizerFlags.wxLEFT | wx.SizerFlags.wxALIGN_CENTER_VERTICAL, 0);
            }
            break;

        // An ImagePosition outside these four cases adds nothing to the box.
        case ImagePosition.Bottom:
            outerSizer.Add(imageLabel.WxWidgetsLabel, 0, wx.SizerFlags.wxALIGN_CENTER_HORIZONTAL, 0);
            if (imageLabel.WxWidgetsImage != null)
            {
              outerSizer.AddSpacer(spacer);
              outerSizer.Add(imageLabel.WxWidgetsImage, 0, wx.SizerFlags.wxTOP | wx.SizerFlags.wxALIGN_CENTER_HORIZONTAL, 0);
            }
            break;
      }
    }
  }
}
