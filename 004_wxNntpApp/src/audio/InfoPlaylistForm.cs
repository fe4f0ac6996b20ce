/*
 * Arranges an info dialog with sizers. Before creation it sets the info label's line width from
 * the dialog's client width. During layout it stacks the info label and two link labels in the
 * control's existing sizer, each with a 10 px border on the left, right and top, and adds a bottom
 * row holding the checkbox and the OK button.
 */
using System.Windows.Forms.Customization;
using System.Windows.Forms;
using wx;

namespace wxNntpApp.audio
{
    [CustomizationAttribute(typeof(ZalraDor.audio.InfoPlaylistForm))]
    public class InfoPlaylistForm : ILayout, IBeforeCreateControl
    {
        /// <summary>
        /// The label's line width is the client width minus 40, so a 400 px client area gives 360;
        /// the cast throws if "labelInfo" is not an ILabel.
        /// </summary>
        public void BeforeCreateControl(Control Control)
        {
            (Control.Controls["labelInfo"] as ILabel).LineWidth = Control.ClientSize.Width - 40;
        }
        public void Layout(Control Control)
        {
            Sizer mainSizer = Control.WxWidgetsControl.Sizer;
            mainSizer.Add(Control.Controls["labelInfo"].WxWidgetsControl, 
                0, SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP, 10);
            mainSizer.Add(Control.Controls["linkLabelVLC"].WxWidgetsControl,
                0, SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP, 10);
            mainSizer.Add(Control.Controls["linkLabelWinAmp"].WxWidgetsControl,
                0, SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP, 10);
            
            // The stretch spacer takes all free width in the row, pushing the checkbox to the left
            // edge and the OK button to the right.
            Sizer linkSizer = new BoxSizer(Orientation.wxHORIZONTAL);
            linkSizer.Add(Control.Controls["checkBoxIgnore"].WxWidgetsControl,
                0, SizerFlags.wxALIGN_CENTER_VERTICAL);
            linkSizer.AddStretchSpacer(1);
            linkSizer.Add(Control.Controls["buttonOK"].WxWidgetsControl,
                0, SizerFlags.wxALIGN_CENTER_VERTICAL);
            mainSizer.Add(linkSizer, 0, SizerFlags.wxALL | SizerFlags.wxEXPAND, 10);
                        
        }
    }
}
