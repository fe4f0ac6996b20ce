/*
 * Replaces the default native control with a splash screen. The image is taken from the child
 * "pictureBox", converted to a bitmap and centred on screen; the timeout is 0 and no parent window
 * is passed. The cast throws if that child is not a PictureBox.
 */
using System;
using System.Windows.Forms.Customization;
using System.Windows.Forms;

namespace wxNntpApp.forms
{
    [CustomizationAttribute(typeof(ZalraDor.forms.Splashscreen))]
    public class Splashscreen : ICreateWxWidgetsControl
    {

        public void CreateWxWidgetsControl(Control Control)
        {
            Control.WxWidgetsControl = new wx.SplashScreen(ImageHelper.ConvertToBitmap(((PictureBox)Control.Controls["pictureBox"]).Image),
                (int)wx.SplashScreen.Flags.wxSPLASH_CENTRE_ON_SCREEN,
                     0, null, Control.WxWidgetsId, Control.DefaultPosition, Control.DefaultSize,
                     0x02008002u);

        }
    }
}
