/*
 * Makes the newsgroup categories tab require a minimum height and width and lay itself out again
 * on resize. Its table then fills the tab's existing sizer.
 */
using Nntp = NntpApp.nntp;
using System.Windows.Forms;
using wx = global::wx;
using System.Windows.Forms.Customization;
using NntpApp.controls;

namespace wxZalraDor.forms
{
    [CustomizationAttribute(typeof(ZalraDor.forms.NewsgroupTabCategories))]
    public class NewsgroupTabCategoriesCustomization : IBeforeCreateControl, ILayout
    {
        public void BeforeCreateControl(Control Control)
        {
            Control.RequiresMinHeight();
            Control.RequiresMinWidth();
            Control.RequiresLayoutOnResize();
            

            // The cast throws InvalidCastException if the table control is not a TableBase.
            TableBase table = (TableBase)Control.Controls["table"];
        }

        public void Layout(Control Control)
        {
			Control.WxWidgetsControl.Sizer.Add(Control.Controls["table"].WxWidgetsControl, 1, wx.SizerFlags.wxEXPAND, 0);
		}
    }
}
