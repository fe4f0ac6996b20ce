/*
 * Shows a framed panel that tells the user a search found nothing, filling localized texts with
 * the search text for a title, a first tip and three link labels. The constructor builds,
 * translates and colors the child controls. Init then supplies the search form that two link
 * handlers call into. SetSearchText fills every text and restacks the controls so the frame and
 * the control grow to fit. Link clicks either go through that form to start a web search or create
 * a notification, or open the group list tab through a shared command instance.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Windows.Forms;
using NntpApp.util;
using NntpApp.controls;

namespace NntpApp.nntp.server
{
    public class ZalraDorNoResultsControl : UserControl
    {
        /// <summary>
        /// Static, so every instance shares one resource lookup keyed by the form's name.
        /// </summary>
        private static XResource strings = new XResource("NntpApp.nntp.server.ZalraDorForm");

        /// <summary>
        /// Stays null until Init runs, and both handlers that use it check for null, so clicks
        /// before Init do nothing.
        /// </summary>
        private ZalraDorSearchForm searchForm = null;

        #region Win Form Designer generated code

        private Label labelTitle;
        private XFrameControl frame;
        private Label labelStep1;
        private LinkLabel linkLabelSearchText;
        private LinkLabel linkLabelSearchGroup;
        private LinkLabel linkLabelNotification;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        #endregion

        public ZalraDorNoResultsControl()
        {
            searchForm = null;
            components = null;
            InitializeComponent();

            WinUtil.Translate(strings, new Control[] { labelTitle, labelStep1, linkLabelSearchGroup, linkLabelSearchText, linkLabelNotification });
            WinUtil.InitColors(this);
        }

        public void Init(ZalraDorSearchForm searchForm)
        {
            this.searchForm = searchForm;
        }

        /// <summary>
        /// searchText must not be null, because FormatSearchText calls StartsWith on it before any
        /// check.
        /// </summary>
        public void SetSearchText(String searchText)
        {
            searchText = FormatSearchText(searchText);

            labelTitle.Text = Replace(strings["NoResultsTitle"], searchText);
            labelStep1.Text = Replace(strings["NoResultsStep1"], searchText);
            SetLinkLabelText(linkLabelSearchGroup, Replace(strings["NoResultsStep2"], searchText));
            SetLinkLabelText(linkLabelSearchText, Replace(strings["NoResultsStep3a"], searchText));
            SetLinkLabelText(linkLabelNotification, Replace(strings["NoResultsStep3b"], searchText));

            // Must run after the texts are set, because each new height comes from the preferred
            // height of the new text.
            SetHeight(new Control[] { labelTitle, labelStep1, linkLabelSearchGroup, linkLabelSearchText, linkLabelNotification });
        }

        private void SetHeight(Control[] controls)
        {
            AppLog.Trace("ZalraDorNoResultsControl.SetHeight", "");
            AppLog.Trace("ZalraDorNoResultsControl.SetHeight", "CanWxWidgetsControlBeUsed=" + CanWxWidgetsControlBeUsed);
            AppLog.Trace("ZalraDorNoResultsControl.WxWidgetsControl", "WxWidgetsControl=" + (WxWidgetsControl == null ? "<null>" : WxWidgetsControl.Name));
            AppLog.Trace("ZalraDorNoResultsControl.SetHeight", "MaximumSize=" + MaximumSize.ToString());

            // Stacking starts at the title's current Top, not at zero. Each label's width is
            // capped so its PreferredHeight reflects the wrapped text, and 8 px of padding is
            // added. The next control starts 12 px below the preferred height. For example, a
            // title at 21 with preferred height 20 becomes 28 high, and the next control starts at
            // 53.
            int top = labelTitle.Top;
            for (int i = 0; i < controls.Length; i++)
            {
                Control c = controls[i];
                c.Top = top;
                int height = c.Height;
                if (c is LinkLabel)
                {
                    c.MaximumSize = new Size(c.Width, MaximumSize.Height);
                    height = ((LinkLabel)c).PreferredHeight;
                    c.Height = height + 8;
                }
                else if (c is Label)
                {
                    c.MaximumSize = new Size(c.Width, MaximumSize.Height);
                    height = ((Label)c).PreferredHeight;
                    c.Height = height + 8;
                }
                top += height + 12;
            }
            // The frame sits at y 8, so making the control 12 px taller than the frame leaves 4 px
            // below the frame.
            frame.Height = top + 4;
            Height = top + 16;
        }

        private void SetLinkLabelText(LinkLabel label, String text)
        {
            // Text containing the marker is handed to WinUtil.TranslateLinkLabel. Otherwise the
            // empty LinkArea clears the designer's link range, such as 96,4, so no characters of
            // the plain text act as a link.
            if (text.Contains("HtmlLink"))
            {
                WinUtil.TranslateLinkLabel(label, text);
            }
            else
            {
                label.Text = text;
                label.LinkArea = new LinkArea();
            }
        }

        /// <summary>
        /// Replaces every "{0}". A null resource string comes back as null, and a null value is
        /// inserted as an empty string.
        /// </summary>
        private string Replace(string original, String newValue)
        {
            if (original != null)
            {
                original = original.Replace("{0}", newValue ?? "");
            }
            return original;
        }
        /// <summary>
        /// Strips one pair of brackets, then one pair of double quotes, so [\"dio\"] becomes dio.
        /// The length check keeps a lone quote from reaching Substring with length -1.
        /// </summary>
        private String FormatSearchText(String searchText)
        {
            if (searchText.StartsWith("[") && searchText.EndsWith("]"))
            {
                searchText = searchText.Substring(1, searchText.Length - 2);
            }
            if (searchText.Length > 1 && searchText.StartsWith("\"") && searchText.EndsWith("\""))
            {
                searchText = searchText.Substring(1, searchText.Length - 2);
            }
            return searchText;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ZalraDorNoResultsControl));
            this.frame = new NntpApp.controls.XFrameControl();
            this.linkLabelSearchGroup = new System.Windows.Forms.LinkLabel();
            this.linkLabelNotification = new System.Windows.Forms.LinkLabel();
            this.linkLabelSearchText = new System.Windows.Forms.LinkLabel();
            this.labelStep1 = new System.Windows.Forms.Label();
            this.labelTitle = new System.Windows.Forms.Label();
            this.frame.SuspendLayout();
            this.SuspendLayout();
            // 
            // frame
            // 
            this.frame.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.frame.BackColor = System.Drawing.Color.Transparent;
            this.frame.BorderColor = System.Drawing.Color.Silver;
            this.frame.Controls.Add(this.linkLabelSearchGroup);
            this.frame.Controls.Add(this.linkLabelNotification);
            this.frame.Controls.Add(this.linkLabelSearchText);
            this.frame.Controls.Add(this.labelStep1);
            this.frame.Controls.Add(this.labelTitle);
            this.frame.CornerSize = 7;
            this.frame.ForeColor = System.Drawing.SystemColors.ControlLight;
            this.frame.ForeColorA = System.Drawing.Color.White;
            this.frame.ForeColorB = System.Drawing.Color.WhiteSmoke;
            this.frame.Location = new System.Drawing.Point(8, 8);
            this.frame.Name = "frame";
            this.frame.Size = new System.Drawing.Size(640, 235);
            this.frame.TabIndex = 1;
            // 
            // linkLabelSearchGroup
            // 
            this.linkLabelSearchGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.linkLabelSearchGroup.ForeColor = System.Drawing.SystemColors.ControlText;
            this.linkLabelSearchGroup.LinkArea = new System.Windows.Forms.LinkArea(96, 4);
            this.linkLabelSearchGroup.LinkColor = System.Drawing.Color.DarkBlue;
            this.linkLabelSearchGroup.Location = new System.Drawing.Point(16, 95);
            this.linkLabelSearchGroup.Name = "linkLabelSearchGroup";
            this.linkLabelSearchGroup.Size = new System.Drawing.Size(618, 40);
            this.linkLabelSearchGroup.TabIndex = 2;
            this.linkLabelSearchGroup.TabStop = true;
            this.linkLabelSearchGroup.Text = "<ul> <li>search 4 words with - for example: 2010 premiere show night - wrestling" +
    "</li> <li>for a phrase without reordering the words put \" at start and end</li></" +
    "ul>";
            this.linkLabelSearchGroup.UseCompatibleTextRendering = true;
            this.linkLabelSearchGroup.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelSearchForm_LinkClicked);
            // 
            // linkLabelNotification
            // 
            this.linkLabelNotification.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.linkLabelNotification.BackColor = System.Drawing.Color.Transparent;
            this.linkLabelNotification.ForeColor = System.Drawing.SystemColors.ControlText;
            this.linkLabelNotification.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.linkLabelNotification.LinkArea = new System.Windows.Forms.LinkArea(33, 11);
            this.linkLabelNotification.LinkColor = System.Drawing.Color.DarkBlue;
            this.linkLabelNotification.Location = new System.Drawing.Point(16, 176);
            this.linkLabelNotification.Name = "linkLabelNotification";
            this.linkLabelNotification.Size = new System.Drawing.Size(618, 52);
            this.linkLabelNotification.TabIndex = 4;
            this.linkLabelNotification.TabStop = true;
            this.linkLabelNotification.Text = resources.GetString("linkLabelNotification.Text");
            this.linkLabelNotification.UseCompatibleTextRendering = true;
            this.linkLabelNotification.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelNotification_LinkClicked);
            // 
            // linkLabelSearchText
            // 
            this.linkLabelSearchText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.linkLabelSearchText.BackColor = System.Drawing.Color.Transparent;
            this.linkLabelSearchText.ForeColor = System.Drawing.SystemColors.ControlText;
            this.linkLabelSearchText.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.linkLabelSearchText.LinkArea = new System.Windows.Forms.LinkArea(111, 33);
            this.linkLabelSearchText.LinkColor = System.Drawing.Color.DarkBlue;
            this.linkLabelSearchText.Location = new System.Drawing.Point(16, 136);
            this.linkLabelSearchText.Name = "linkLabelSearchText";
            this.linkLabelSearchText.Size = new System.Drawing.Size(618, 40);
            this.linkLabelSearchText.TabIndex = 3;
            this.linkLabelSearchText.TabStop = true;
            this.linkLabelSearchText.Text = "in the search form you can change the search to find the newsgroup. e.g remove th" +
    "e search word and google \"for people that find\"";
            this.linkLabelSearchText.UseCompatibleTextRendering = true;
            this.linkLabelSearchText.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelWebGoogle_LinkClicked);
            // 
            // labelStep1
            // 
            this.labelStep1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelStep1.BackColor = System.Drawing.Color.Transparent;
            this.labelStep1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelStep1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelStep1.Location = new System.Drawing.Point(16, 53);
            this.labelStep1.Name = "labelStep1";
            this.labelStep1.Size = new System.Drawing.Size(618, 40);
            this.labelStep1.TabIndex = 1;
            this.labelStep1.Text = "ok, listen is empty. so type a groupname in the search field (e.g \"alt.binaries*w*" +
    "resting\")";
            // 
            // labelTitle
            // 
            this.labelTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelTitle.BackColor = System.Drawing.Color.Transparent;
            this.labelTitle.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelTitle.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelTitle.Location = new System.Drawing.Point(16, 21);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(618, 32);
            this.labelTitle.TabIndex = 0;
            this.labelTitle.Text = "no newsgroup found for \"Ronnie James Dio\"";
            // 
            // ZalraDorNoResultsControl
            // 
            this.Controls.Add(this.frame);
            this.Name = "ZalraDorNoResultsControl";
            this.Size = new System.Drawing.Size(656, 250);
            this.frame.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private void linkLabelWebGoogle_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if(searchForm != null) searchForm.OpenSearchThread(strings["GoogleGroupSearchUrl"], "QueryModePlainText", true);
        }
        private void linkLabelSearchForm_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Needs no searchForm, so this link works even before Init.
            AppCommandsWindows.Instance.OpenGroupListTab();
        }

        private void linkLabelNotification_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (searchForm != null) searchForm.CreateNotification();
        }
    }
}
