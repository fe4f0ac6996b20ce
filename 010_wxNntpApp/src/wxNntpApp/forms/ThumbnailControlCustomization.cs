/*
 * Before creation, makes the thumbnail control scrollable and sets its caption font from the small
 * OSX system font, wrapped as a System.Drawing.Font; the cast expects a ThumbnailControl.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using wx;

using NntpApp.thumbnail;

namespace wxNntpApp.forms
{
  [Customization(typeof(ThumbnailControl))]
  public class ThumbnailControlCustomization : IBeforeCreateControl
  {
    public void BeforeCreateControl(Control Control)
    {
      ThumbnailControl thumb = Control as ThumbnailControl; 
      thumb.WxCreateScrollable = true;
      thumb.CaptionFont = new System.Drawing.Font(new wx.Font(wxOSXSystemFont.wxOSX_SYSTEM_FONT_SMALL));
    }
  }
}
