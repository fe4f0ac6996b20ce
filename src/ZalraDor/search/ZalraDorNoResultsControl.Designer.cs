using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;

using System.Text;

using NntpApp.util;
using NntpApp.controls;
using NntpApp.nntp;

using ZalraDor.nntp;
using NntpApp.nntp.server;

namespace ZalraDor.search
{
    public class ZalraDorNoResultsControl : System.Windows.Forms.UserControl
    {
        private static XResource res = new XResource();
        private ZalraDorSearchForm searchForm = null;
        private System.Windows.Forms.Label lHeader;
        private XFrameControl xFrameControl1;
        private System.Windows.Forms.Label lSorry;
        private System.Windows.Forms.LinkLabel linkLabel2;
        private System.Windows.Forms.LinkLabel linkLabel1;
        private System.Windows.Forms.LinkLabel linkLabel3;
        private System.ComponentModel.Container components = null;

        public ZalraDorNoResultsControl()
        {
            InitializeComponent();

            WinUtil.Translate(res, new Control[] { lHeader, lSorry, linkLabel3, linkLabel2, linkLabel1 });
            WinUtil.InitColors(this);
        }

        public void Init(ZalraDorSearchForm searchForm)
        {
            this.searchForm = searchForm;
        }

        public void SetSearchText(string searchText)
        {
            searchText = StripQuotes(searchText);

            lHeader.Text = ReplaceSearchTextIn(res["noResults.0"], searchText);
            lSorry.Text = ReplaceSearchTextIn(res["noResults.1"], searchText);
            SetLinkLabelText(linkLabel3, ReplaceSearchTextIn(res["noResults.2"], searchText));
            SetLinkLabelText(linkLabel2, ReplaceSearchTextIn(res["noResults.3"], searchText));
            SetLinkLabelText(linkLabel1, ReplaceSearchTextIn(res["noResults.5"], searchText));

            ResizeControl(new Control[] { lHeader, lSorry, linkLabel3, linkLabel2, linkLabel1 });
        }

        private void ResizeControl(Control[] cs)
        {
            AppLog.Trace("ZalraDorNoResultsControl", "ResizeControl()");
#if WXWIDGETS
            AppLog.Trace("ZalraDorNoResultsControl", "ResizeControl() this.CanWxWidgetsControlBeUsed=" + this.CanWxWidgetsControlBeUsed);
            AppLog.Trace("ZalraDorNoResultsControl", "ResizeControl() this.WxWidgetsControl = " + (WxWidgetsControl == null ? "NULL" : WxWidgetsControl.Name));
#endif
            AppLog.Trace("ZalraDorNoResultsControl", "ResizeControl() MaximumSize=" + MaximumSize);

            int top = lHeader.Top;
            foreach (Control c in cs)
            {
                c.Top = top;
                int cH = c.Height;

                if (c is LinkLabel)
                {
                    c.MaximumSize = new Size(c.Width, MaximumSize.Height);
                    cH = ((LinkLabel)c).PreferredHeight;
                    c.Height = cH + 8;
                }
                else if (c is Label)
                {
                    c.MaximumSize = new Size(c.Width, MaximumSize.Height);
                    cH = ((Label)c).PreferredHeight;
                    c.Height = cH + 8;
                }

                top += cH + 12;
            }

            xFrameControl1.Height = top + 4;
            Height = top + 16 /* 2*padding + border*/;
        }

        private void SetLinkLabelText(LinkLabel linkLabel, string text)
        { 
            // substitute <url> tags => <a link 

            if (text.Contains("<url"))
            {
                WinUtil.TranslateLinkLabel(linkLabel, text);
                return;
            }

            linkLabel.Text = text;
            linkLabel.LinkArea = new LinkArea();            
        }

        private string ReplaceSearchTextIn(string s, string searchText)
        {
            if (s != null)
            {
                s = s.Replace("{$text}", searchText == null ? "" : searchText);
            }

            return s;
        }

        private string StripQuotes(string s)
        {
            if (s.Length >= 2 && s.StartsWith("\"") && s.EndsWith("\""))
            {
                s = s.Substring(1, s.Length - 2);
            }

            if (s.Length >= 2 && s.StartsWith("'") && s.EndsWith("'"))
            {
                s = s.Substring(1, s.Length - 2);
            }

            return s;
        }

        #region Designer
           

            protected override void Dispose(bool disposing)
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }

            private void InitializeComponent()
            {
                System.ComponentModel.ComponentResourceManager resources =
                    new System.ComponentModel.ComponentResourceManager(typeof(ZalraDorNoResultsControl));
                this.xFrameControl1 = new XFrameControl();
                this.linkLabel1 = new System.Windows.Forms.LinkLabel();
                this.linkLabel2 = new System.Windows.Forms.LinkLabel();
                this.linkLabel3 = new System.Windows.Forms.LinkLabel();
                this.lSorry = new System.Windows.Forms.Label();
                this.lHeader = new System.Windows.Forms.Label();
                this.xFrameControl1.SuspendLayout();
                this.SuspendLayout();
                // 
                // xFrameControl1
                // 
                this.xFrameControl1.Anchor =
                    ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
                this.xFrameControl1.BackColor = Color.Transparent;
                this.xFrameControl1.BorderColor = Color.Silver;
                this.xFrameControl1.Controls.Add(this.linkLabel3);
                this.xFrameControl1.Controls.Add(this.linkLabel1);
                this.xFrameControl1.Controls.Add(this.linkLabel2);
                this.xFrameControl1.Controls.Add(this.lSorry);
                this.xFrameControl1.Controls.Add(this.lHeader);
                this.xFrameControl1.CornerSize = 7;
                this.xFrameControl1.ForeColor = SystemColors.ControlLight;
                this.xFrameControl1.ForeColorA = Color.White;
                this.xFrameControl1.ForeColorB = Color.WhiteSmoke;
                this.xFrameControl1.Location = new System.Drawing.Point(8, 8);
                this.xFrameControl1.Name = "xFrameControl1";
                this.xFrameControl1.Size = new System.Drawing.Size(640, 235);
                this.xFrameControl1.TabIndex = 1;
                this.linkLabel3.ForeColor = SystemColors.ControlText;
                this.linkLabel3.Anchor = ((AnchorStyles)
                    (((AnchorStyles)
                        (((AnchorStyles.Top | AnchorStyles.Left)
                                                        | AnchorStyles.Right)))));

                // 
                // linkLabel3
                // 
                this.linkLabel3.LinkArea = new LinkArea(96, 4);
                this.linkLabel3.LinkColor = Color.DarkBlue;
                this.linkLabel3.Location = new Point(16, 95);
                this.linkLabel3.Name = "linkLabel3";
                this.linkLabel3.Size = new Size(618, 40);
                this.linkLabel3.TabIndex = 2;
                this.linkLabel3.TabStop = true;
                this.linkLabel3.Text = "To do this click a link below, double-check your spelling, or search for another term.";
                this.linkLabel3.UseCompatibleTextRendering = true;
                this.linkLabel3.Visible = false;

                // 
                // linkLabel1
                // 
                this.linkLabel1.Anchor =
                    ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
                this.linkLabel1.BackColor = Color.Transparent;
                this.linkLabel1.ForeColor = SystemColors.ControlText;
                this.linkLabel1.ImeMode = ImeMode.NoControl;
                this.linkLabel1.LinkArea = new LinkArea(33, 11);
                this.linkLabel1.LinkColor = Color.DarkBlue;
                this.linkLabel1.Location = new Point(16, 176);
                this.linkLabel1.Name = "linkLabel1";
                this.linkLabel1.Size = new Size(618, 52);
                this.linkLabel1.TabIndex = 4;
                this.linkLabel1.TabStop = true;
                this.linkLabel1.Text = resources.GetString("linkLabel2.Text");
                this.linkLabel1.UseCompatibleTextRendering = true;
                this.linkLabel1.LinkClicked +=
                    new LinkLabelLinkClickedEventHandler(this.linkLabel3_LinkClicked);

                // 
                // linkLabel2
                // 
                this.linkLabel2.Anchor =
                    ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
                this.linkLabel2.BackColor = Color.Transparent;
                this.linkLabel2.ForeColor = SystemColors.ControlText;
                this.linkLabel2.ImeMode = ImeMode.NoControl;
                this.linkLabel2.LinkArea = new LinkArea(111, 33);
                this.linkLabel2.LinkColor = Color.DarkBlue;
                this.linkLabel2.Location = new Point(16, 136);
                this.linkLabel2.Name = "linkLabel2";
                this.linkLabel2.Size = new Size(618, 40);
                this.linkLabel2.TabIndex = 3;
                this.linkLabel2.TabStop = true;
                this.linkLabel2.Text = "Double check your spelling or type another search term.";
                this.linkLabel2.UseCompatibleTextRendering = true;
                this.linkLabel2.LinkClicked +=
                    new LinkLabelLinkClickedEventHandler(this.linkLabel2_LinkClicked);

                // 
                // lSorry
                // 
                this.lSorry.Anchor =
                    ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
                this.lSorry.BackColor = Color.Transparent;
                this.lSorry.ForeColor = SystemColors.ControlText;
                this.lSorry.ImeMode = ImeMode.NoControl;
                this.lSorry.Location = new Point(16, 53);
                this.lSorry.Name = "lSorry";
                this.lSorry.Size = new Size(618, 40);
                this.lSorry.TabIndex = 1;
                this.lSorry.Text = "Sorry, but your search – \"{$text}\" – did not return any results.";

                // 
                // lHeader
                // 
                this.lHeader.Anchor =
                    ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
                this.lHeader.BackColor = Color.Transparent;
                this.lHeader.ForeColor = SystemColors.ControlText;
                this.lHeader.ImeMode = ImeMode.NoControl;
                this.lHeader.Location = new Point(16, 21);
                this.lHeader.Name = "lHeader";
                this.lHeader.Size = new Size(618, 32);
                this.lHeader.TabIndex = 0;
                this.lHeader.Text = "No results found.";

                // 
                // ZalraDorNoResultsControl
                // 
                this.Controls.Add(this.xFrameControl1);
                this.Name = "ZalraDorNoResultsControl";
                this.Size = new Size(656, 250);
                this.xFrameControl1.ResumeLayout(false);
                this.ResumeLayout(false);
            }
            #endregion

        private void linkLabel2_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (searchForm != null)
            {
            }
        }

        private void linkLabel3_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            AppCommandsWindowsZalraDor.Instance.OpenGroupListTab();
        }
    }
}
