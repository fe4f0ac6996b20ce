/*
 * Lays out the group categories dialog. BeforeCreateControl gives the categories table minimum
 * width and the filter combo box a default size. Layout replaces the dialog's sizer with a new
 * vertical one. Its top row holds the categories table on the left and the frame panel filling the
 * rest. ArrangeControlsInPanel builds the panel's inside. Below the top row comes a button row
 * with New, Delete and Download List plus OK and Cancel.
 */
using System.Windows.Forms.Customization;
using System.Windows.Forms;
using wx;

namespace wxNntpApp.forms
{
    [Customization(typeof(NntpApp.forms.GroupCategoriesForm))]
    public class GroupCategoriesForm : ILayout, IBeforeCreateControl
    {
        public GroupCategoriesForm() { }
        public void BeforeCreateControl(Control Control)
        { 
            Control.Controls["tableCategories"].RequiresMinWidth();
            Control panel = Control.Controls["panelFrame"];
            // The combo box sits inside panelFrame, so it is reached through the panel rather than
            // through the form's own controls.
            panel.Controls["comboBoxFilter"].InitialSize = Control.DefaultSize;
        }

        public void Layout(Control Control)
        {
            Control panel = Control.Controls["panelFrame"];
            Sizer mainSizer = new BoxSizer(Orientation.wxVERTICAL); 
            // Assigning a new sizer replaces whatever sizer the control had, so nothing laid out
            // before this line is kept.
            Control.WxWidgetsControl.Sizer = mainSizer;

            Sizer tableSizer = new BoxSizer(Orientation.wxHORIZONTAL);
            tableSizer.Add(Control.Controls["tableCategories"].WxWidgetsControl, 0, SizerFlags.wxEXPAND | SizerFlags.wxRIGHT, 10); 
            // The table has proportion 0 and keeps its width; the panel has proportion 1 and takes
            // all remaining width.
            tableSizer.Add(panel.WxWidgetsControl, 1, SizerFlags.wxEXPAND, 0);
            // Proportion 1 lets the table row take all spare height above the button row.
            mainSizer.Add(tableSizer, 1, SizerFlags.wxEXPAND | SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP, 10);

            // The panel gets its own sizer here, so its children are arranged inside the panel and
            // not in the dialog's sizer.
            ArrangeControlsInPanel(panel); 
       
            StdDialogButtonSizer dialogSizer = new StdDialogButtonSizer();
            // A 6-pixel spacer comes before the extra buttons; each of them also gets 6 pixels on
            // both sides.
            dialogSizer.AddSpacer(6);
            dialogSizer.Add(Control.Controls["buttonNew"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL | SizerFlags.wxALIGN_CENTER_HORIZONTAL | SizerFlags.wxLEFT | SizerFlags.wxRIGHT, 6);
            dialogSizer.Add(Control.Controls["buttonDelete"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL | SizerFlags.wxALIGN_CENTER_HORIZONTAL | SizerFlags.wxLEFT | SizerFlags.wxRIGHT, 6);
            dialogSizer.Add(Control.Controls["buttonDownloadList"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL | SizerFlags.wxALIGN_CENTER_HORIZONTAL | SizerFlags.wxLEFT | SizerFlags.wxRIGHT, 6);
            dialogSizer.SetCancelButton(Control.Controls["buttonCancel"].WxWidgetsControl as wx.Button);
            dialogSizer.SetAffirmativeButton(Control.Controls["buttonOK"].WxWidgetsControl as wx.Button);
            // Realize runs after OK and Cancel are set, so they are placed in the platform's
            // order.
            dialogSizer.Realize();
            mainSizer.Add(dialogSizer, 0, SizerFlags.wxEXPAND, 0);
        }

        /// <summary>
        /// Gives the frame panel its own vertical sizer with three parts: a name row, a filter and
        /// search row, and the selection table. The table fills the remaining height.
        /// </summary>
        void ArrangeControlsInPanel(Control Panel)
        {   
            Sizer mainSizer = new BoxSizer(Orientation.wxVERTICAL); 
            Panel.WxWidgetsControl.Sizer = mainSizer;

            Sizer NameSizer = new BoxSizer(Orientation.wxHORIZONTAL);
            NameSizer.AddSpacer(10);
            NameSizer.Add(Panel.Controls["labelName"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL | SizerFlags.wxRIGHT, 0); 
            NameSizer.AddSpacer(10);
            NameSizer.Add(Panel.Controls["textBoxName"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL, 0);
            mainSizer.Add(NameSizer, 0, SizerFlags.wxEXPAND|SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP, 0);  
            // This adds a fixed 20 by 20 spacer between the name row and the filter row.
            mainSizer.Add(20, 20); 

            Sizer FilterSizer = new BoxSizer(Orientation.wxHORIZONTAL);
            FilterSizer.Add(Panel.Controls["labelFilter"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL | SizerFlags.wxRIGHT, 0); 
            FilterSizer.AddSpacer(10);
            FilterSizer.Add(Panel.Controls["comboBoxFilter"].WxWidgetsControl, 0, SizerFlags.wxRIGHT, 0);
            // The zero-sized item with proportion 1 works as a stretch spacer; it pushes the
            // search label and box to the right edge.
            FilterSizer.Add(0, 0, 1, SizerFlags.wxEXPAND, 0); 

            FilterSizer.Add(Panel.Controls["labelSearch"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL | SizerFlags.wxRIGHT, 0);
            FilterSizer.AddSpacer(10);
            FilterSizer.Add(Panel.Controls["searchTextControl"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL, 0);
            mainSizer.Add(FilterSizer, 0, SizerFlags.wxEXPAND | SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP, 10);

            // A 1 by 1 minimum size lets the sizer shrink the table freely instead of holding it
            // at its best size.
            Panel.Controls["tableSelect"].WxWidgetsControl.MinSize = new System.Drawing.Size(1, 1);
            mainSizer.Add(Panel.Controls["tableSelect"].WxWidgetsControl, 1, SizerFlags.wxEXPAND | SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP, 0);  
        }


    }
}
