/*
 * Supplies the speed control's native widget: a plain wx.Window under the parent content, reusing
 * the control's id, default position, size and name.
 */
using System.Windows.Forms.Customization;
using wx;
using System.Windows.Forms;
using NntpApp.controls;

namespace wxNntpApp.controls
{
    [CustomizationAttribute(typeof(ZalraDor.controls.SpeedControl))]
    public class SpeedControl : ICreateWxWidgetsControl
    {

        public void CreateWxWidgetsControl(Control Control)
        {
            Control.WxWidgetsControl = new wx.Window(Control.WxParentContent, Control.WxWidgetsId,
                Control.DefaultPosition, Control.DefaultSize, 65536u, Control.Name);
        }

    }
}
