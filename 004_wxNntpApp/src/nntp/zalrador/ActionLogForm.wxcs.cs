/*
 * Provides wx sizer layouts for the server-side forms and panels. Classes implementing ILayout
 * place named children into sizers themselves; most add to the sizer the control already has,
 * while LanguageSelectControl creates and installs a new one. The other classes derive from
 * LastRowArrangement or DialogFitSimpleArrangement and only override hooks, or store a value
 * before calling the base Layout. ChatBanForm and DeleteUploaderForm call Fit after their last
 * add, so the window takes the size its sizer needs.
 */
namespace wxNntpApp.nntp.zalrador
{
    using System;
    using System.Windows.Forms;
    using wx;
    using NntpApp.nntp.server;
    using System.Windows.Forms.Customization;
    using System.Windows.Forms.Customization.SimpleArrangement;
    
    
    [Customization(typeof(global::NntpApp.nntp.server.ActionLogForm))]
    public class ActionLogForm : ILayout
    {
        
        public ActionLogForm()
        {
        }
        
        public void Layout(System.Windows.Forms.Control Control)
        {
            global::wx.Sizer sizer1 = Control.WxWidgetsControl.Sizer;
            // In the filter row, 10-pixel borders separate each label from its field and 20-pixel
            // borders set off the next group. The active check box ends the row without a border.
            global::wx.Sizer sizer2 = new BoxSizer(Orientation.Horizontal);
            sizer2.Add(Control.Controls["label1"].WxWidgetsControl, 0, SizerFlags.Right|SizerFlags.AlignCenterVertical, 10);
            sizer2.Add(Control.Controls["comboBoxFilterType"].WxWidgetsControl, 0, SizerFlags.Right|SizerFlags.AlignCenterVertical, 20);
            sizer2.Add(Control.Controls["label2"].WxWidgetsControl, 0, SizerFlags.Right|SizerFlags.AlignCenterVertical, 10);
            sizer2.Add(Control.Controls["textBoxSearch"].WxWidgetsControl, 0, SizerFlags.Right|SizerFlags.AlignCenterVertical, 10);
            sizer2.Add(Control.Controls["buttonResetSearch"].WxWidgetsControl, 0, SizerFlags.Right|SizerFlags.AlignCenterVertical, 20);
            sizer2.Add(Control.Controls["buttonLinks"].WxWidgetsControl, 0, SizerFlags.Right|SizerFlags.AlignCenterVertical, 20);
            sizer2.Add(Control.Controls["checkBoxActive"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical, 0);
            sizer1.Add(sizer2, 0, SizerFlags.Top|SizerFlags.Left|SizerFlags.Right, 10);
            // Proportion 1 with Expand and a 10-pixel border on all four sides makes the table
            // fill the rest of the form's sizer.
            sizer1.Add(Control.Controls["table"].WxWidgetsControl, 1, SizerFlags.Right|SizerFlags.Top|SizerFlags.Left|SizerFlags.Bottom|SizerFlags.Expand, 10);
        }
    }
    
    [Customization(typeof(global::NntpApp.nntp.server.AdminAccountForm))]
    public class AdminAccountForm : ILayout
    {
        
        public AdminAccountForm()
        {
        }
        
        public void Layout(System.Windows.Forms.Control Control)
        {
            global::wx.Sizer sizer8 = Control.WxWidgetsControl.Sizer;
            global::wx.Sizer sizer10 = new BoxSizer(Orientation.Horizontal);
            sizer10.Add(Control.Controls["label1"].WxWidgetsControl, 0, SizerFlags.Right|SizerFlags.AlignCenterVertical, 10);
            sizer10.Add(Control.Controls["textBoxLogin"].WxWidgetsControl, 0, SizerFlags.Right|SizerFlags.AlignCenterVertical, 10);
            sizer10.Add(Control.Controls["buttonQuery"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical, 0);
            sizer8.Add(sizer10, 0, SizerFlags.Top|SizerFlags.Left|SizerFlags.Right, 10);
            // The info table takes the spare space. It has no bottom border because the button row
            // below carries its own 10-pixel top border.
            sizer8.Add(Control.Controls["tableInfo"].WxWidgetsControl, 1, SizerFlags.Right|SizerFlags.Top|SizerFlags.Left|SizerFlags.Expand, 10);
            // The ban-removal and upload-toggle buttons sit in a fixed-size row after the table.
            global::wx.Sizer sizer9 = new BoxSizer(Orientation.Horizontal);
            sizer9.Add(Control.Controls["buttonRemoveCommentBan"].WxWidgetsControl, 0, SizerFlags.Right|SizerFlags.AlignCenterVertical, 10);
            sizer9.Add(Control.Controls["buttonRemoveChatBan"].WxWidgetsControl, 0, SizerFlags.Right|SizerFlags.AlignCenterVertical, 10);
            sizer9.Add(Control.Controls["buttonToggleUpload"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical, 0);
            sizer8.Add(sizer9, 0, SizerFlags.Top|SizerFlags.Bottom|SizerFlags.Left|SizerFlags.Right, 10);
        }
    }
    
    [Customization(typeof(global::NntpApp.nntp.server.ChatBanForm))]
    public class ChatBanForm : ILayout
    {
        
        public ChatBanForm()
        {
        }
        
        public void Layout(System.Windows.Forms.Control Control)
        {
            global::wx.Sizer sizer32 = Control.WxWidgetsControl.Sizer;
            // The grid has three rows by two columns with 10-pixel gaps. It is filled as
            // label2/labelUser, label1/numDays, label3/textBoxComment, and the order of adds alone
            // decides each control's cell.
            global::wx.Sizer sizer34 = new FlexGridSizer(3, 2, 10, 10);
            sizer34.Add(Control.Controls["label2"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical, 0);
            sizer34.Add(Control.Controls["labelUser"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical, 0);
            sizer34.Add(Control.Controls["label1"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical, 0);
            sizer34.Add(Control.Controls["numDays"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical, 0);
            // label3 is added without the vertical-centre flag that the other cells use.
            sizer34.Add(Control.Controls["label3"].WxWidgetsControl);
            sizer34.Add(Control.Controls["textBoxComment"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical, 0);
            sizer32.Add(sizer34, 0, SizerFlags.Top|SizerFlags.Left|SizerFlags.Right, 10);
            // The casts require buttonOK and buttonCancel to be wx buttons. Realize is called
            // after both buttons are set, so the sizer arranges them.
            global::wx.Sizer sizer33 = new StdDialogButtonSizer();
            ((StdDialogButtonSizer)sizer33).SetAffirmativeButton((global::wx.Button)Control.Controls["buttonOK"].WxWidgetsControl);
            ((StdDialogButtonSizer)sizer33).SetCancelButton((global::wx.Button)Control.Controls["buttonCancel"].WxWidgetsControl);
            ((StdDialogButtonSizer)sizer33).Realize();
            sizer32.Add(sizer33, 0, SizerFlags.Right|SizerFlags.Top|SizerFlags.Left|SizerFlags.Bottom|SizerFlags.Expand, 10);
            // Fit runs after the last add so the window is sized to what the complete sizer needs.
            Control.WxWidgetsControl.Fit();
        }
    }
    
    [Customization(typeof(global::NntpApp.nntp.server.DeleteUploaderForm))]
    public class DeleteUploaderForm : ILayout
    {
        
        public DeleteUploaderForm()
        {
        }
        
        public void Layout(System.Windows.Forms.Control Control)
        {
            global::wx.Sizer sizer3 = Control.WxWidgetsControl.Sizer;
            // The uploader box has no bottom border; the button row's 10-pixel top border supplies
            // the gap.
            sizer3.Add(Control.Controls["textBoxUploader"].WxWidgetsControl, 0, SizerFlags.Top|SizerFlags.Left|SizerFlags.Right, 10);
            global::wx.Sizer sizer4 = new BoxSizer(Orientation.Horizontal);
            sizer4.Add(Control.Controls["buttonDelete"].WxWidgetsControl, 0, SizerFlags.Right, 10);
            sizer4.Add(Control.Controls["buttonCancel"].WxWidgetsControl);
            // AlignRight moves the button row to the right edge instead of stretching it.
            sizer3.Add(sizer4, 0, SizerFlags.Top|SizerFlags.Bottom|SizerFlags.Left|SizerFlags.Right|SizerFlags.AlignRight, 10);
            Control.WxWidgetsControl.Fit();
        }
    }
    
    [Customization(typeof(global::NntpApp.nntp.server.ErrorDiagnosisForm))]
    public class ErrorDiagnosisForm : LastRowArrangement
    {
        
        public ErrorDiagnosisForm()
        {
        }
        
        public override void Layout(System.Windows.Forms.Control Control)
        {
            // The base arrangement runs first. panelFrame then gets its own vertical sizer whose
            // single item is the panel's first child, expanded to fill it. Indexing Controls[0]
            // requires panelFrame to have at least one child.
            base.Layout(Control);
            System.Windows.Forms.Control panelFrame = Control.FindControl("panelFrame");
            panelFrame.WxWidgetsControl.Sizer = new BoxSizer(Orientation.Vertical);
            panelFrame.WxWidgetsControl.Sizer.Add(panelFrame.Controls[0].WxWidgetsControl, 1, SizerFlags.Expand, 0);
        }
        
        /// <summary>
        /// Supplies buttonLogFile as the control name for the base arrangement's SpacerControl
        /// hook.
        /// </summary>
        protected override string SpacerControl
        {
            get
            {
                return "buttonLogFile";
            }
        }
        
        protected override ArrangementFlags GetControlSizerFlags(System.Windows.Forms.Control Control, bool IsLastCell)
        {
            // panelFrame gets proportion 1 and Expand; every other control keeps the flags from
            // the base arrangement.
            if (Control.Name == "panelFrame")
            {
                return new ArrangementFlags { Proportion = 1, Flags = SizerFlags.Expand };
            }
            return base.GetControlSizerFlags(Control, IsLastCell);
        }
        
        protected override ArrangementFlags GetRowSizerFlags(int RowIndex)
        {
            // Starts from the base flags and, for row 0 only, sets proportion 1 and adds Expand so
            // that row takes the spare space. All later rows keep the base flags unchanged.
            ArrangementFlags flags = base.GetRowSizerFlags(RowIndex);
            if (RowIndex == 0)
            {
                flags.Proportion = 1;
                flags.Flags |= SizerFlags.Expand;
            }
            return flags;
        }
    }
    
    [Customization(typeof(global::NntpApp.nntp.server.ExternalSearchPanel))]
    public class ExternalSearchPanel : ILayout
    {
        
        public ExternalSearchPanel()
        {
        }
        
        public void Layout(System.Windows.Forms.Control Control)
        {
            global::wx.Sizer sizer11 = Control.WxWidgetsControl.Sizer;
            // A leading 10-pixel spacer comes before the toolbar, whose own border covers only
            // left and right.
            sizer11.AddSpacer(10);
            sizer11.Add(Control.Controls["toolbar"].WxWidgetsControl, 0, SizerFlags.Right|SizerFlags.Left, 10);
            // The browser takes all remaining space with a 10-pixel border on every side.
            sizer11.Add(Control.Controls["webbrowser"].WxWidgetsControl, 1, SizerFlags.Right|SizerFlags.Top|SizerFlags.Left|SizerFlags.Bottom|SizerFlags.Expand, 10);
        }
    }
    
    /// <summary>
    /// All behaviour comes from DialogFitSimpleArrangement; neither this form nor the two after it
    /// override anything.
    /// </summary>
    [Customization(typeof(global::NntpApp.nntp.server.InfoAccountInvalidForm))]
    public class InfoAccountInvalidForm : DialogFitSimpleArrangement
    {
        
        public InfoAccountInvalidForm()
        {
        }
    }
    
    [Customization(typeof(global::NntpApp.nntp.server.InfoTestAccountLimitForm))]
    public class InfoTestAccountLimitForm : DialogFitSimpleArrangement
    {
        
        public InfoTestAccountLimitForm()
        {
        }
    }
    
    [Customization(typeof(global::NntpApp.nntp.server.InfoMultipleTestAccountForm))]
    public class InfoMultipleTestAccountForm : DialogFitSimpleArrangement
    {
        
        public InfoMultipleTestAccountForm()
        {
        }
    }
    
    [Customization(typeof(global::NntpApp.nntp.server.ConfirmDeleteThumbnailForm))]
    public class ConfirmDeleteThumbnailForm : DialogFitSimpleArrangement
    {
        
        public ConfirmDeleteThumbnailForm()
        {
        }
        
        /// <summary>
        /// Holds the wx id of buttonDelete. Like any int property, it reads 0 until Layout stores
        /// the id.
        /// </summary>
        private int DeleteButtonId
        {
            get;
            set;
        }
        
        /// <summary>
        /// Reports the delete button's id as the affirmative button id, so the value only has
        /// meaning after Layout has stored it.
        /// </summary>
        protected override int AffirmativeButtonId
        {
            get
            {
                return DeleteButtonId;
            }
        }
        
        public override void Layout(System.Windows.Forms.Control Control)
        {
            // The id is stored before base.Layout runs, so any read of AffirmativeButtonId during
            // the base layout already gets the delete button's id.
            DeleteButtonId = Control.Controls["buttonDelete"].WxWidgetsId;
            base.Layout(Control);
        }
    }
    
    [Customization(typeof(global::NntpApp.nntp.server.LanguageSelectControl))]
    public class LanguageSelectControl : ILayout
    {
        
        public LanguageSelectControl()
        {
        }
        
        public void Layout(System.Windows.Forms.Control Control)
        {
            // A new vertical sizer holding only the toolbar replaces the control's existing sizer.
            global::wx.Sizer sizer32 = new BoxSizer(Orientation.Vertical);
            sizer32.Add(Control.Controls["toolbar"].WxWidgetsControl);
            Control.WxWidgetsControl.Sizer = sizer32;
        }
    }
    
    [Customization(typeof(global::NntpApp.nntp.server.ProviderInfoForm))]
    public class ProviderInfoForm : ILayout
    {
        
        public ProviderInfoForm()
        {
        }
        
        public void Layout(System.Windows.Forms.Control Control)
        {
            global::wx.Sizer sizer19 = Control.WxWidgetsControl.Sizer;
            // The table fills the spare space, and the button row's 10-pixel top border separates
            // the two.
            sizer19.Add(Control.Controls["table"].WxWidgetsControl, 1, SizerFlags.Right|SizerFlags.Top|SizerFlags.Expand|SizerFlags.Left, 10);
            global::wx.Sizer sizer20 = new BoxSizer(Orientation.Horizontal);
            // The reload and reset buttons are 10 pixels apart. After them, 20-pixel borders set
            // off the pipelining check box and the info label.
            sizer20.Add(Control.Controls["buttonReload"].WxWidgetsControl, 0, SizerFlags.Right|SizerFlags.AlignCenterVertical, 10);
            sizer20.Add(Control.Controls["buttonResetDL"].WxWidgetsControl, 0, SizerFlags.Right|SizerFlags.AlignCenterVertical, 20);
            sizer20.Add(Control.Controls["checkBoxPipelining"].WxWidgetsControl, 0, SizerFlags.Right|SizerFlags.AlignCenterVertical, 20);
            sizer20.Add(Control.Controls["labelInfo"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical, 0);
            sizer19.Add(sizer20, 0, SizerFlags.Top|SizerFlags.Bottom|SizerFlags.Left|SizerFlags.Right, 10);
        }
    }
    
    [Customization(typeof(global::NntpApp.nntp.server.RenameThreadForm))]
    public class RenameThreadForm : DialogFitSimpleArrangement, IBeforeCreateControl
    {
        public RenameThreadForm()
        {
        }
        
        /// <summary>
        /// textBoxName is widened by half its width using integer division, so 200 becomes 300 and
        /// 151 becomes 226. label2's LineWidth is then set to that same width. Size is a struct, so
        /// the local copy is changed and assigned back to the control. The cast requires label2 to
        /// be a Label.
        /// </summary>
        public void BeforeCreateControl(System.Windows.Forms.Control Control)
        {
            System.Windows.Forms.Control control = Control.FindControl("textBoxName");
            System.Drawing.Size size = control.Size;
            size.Width += size.Width / 2;
            control.Size = size;
            control = Control.FindControl("label2");
            ((System.Windows.Forms.Label)control).LineWidth = size.Width;
        }
    }
}
