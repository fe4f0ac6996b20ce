/*
 * Lays out the chat admin list form by adding its child "table" to the form's existing sizer. It
 * uses proportion 1 and wxEXPAND, so the table fills the form.
 */
using NntpApp.nntp.chat;
using System.Windows.Forms;
using wx;
using Control = System.Windows.Forms.Control;

namespace wxNntpWindows.nntp.chat
{
    [System.Windows.Forms.Customization.Customization(typeof(NntpApp.nntp.chat.ChatAdminListForm))]
    public class ChatAdminListForm : System.Windows.Forms.Customization.ILayout
    {
        public void Layout(Control Control)
        {

            Sizer sizerMain = Control.WxWidgetsControl.Sizer;

            sizerMain.Add(Control.Controls["table"].WxWidgetsControl, 1,
                SizerFlags.wxEXPAND);
        }
    }
}
