using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using NntpApp.util;
using NntpApp.util.layout;

namespace NntpApp.forms
{
    /// <summary>
    /// user interface control that displays the consent to rewrite ZalraDor disclaimer
    /// </summary>
    public class ZalraDorDisclaimerFrame : UserControl
    {
        /// <summary>
        /// size changed handler
        /// </summary>
        public delegate void SizeChangedHandler(bool relative, int value);

        /// <summary>
        /// global resource manager
        /// </summary>
        static private XResource res = new XResource("NntpApp.forms.Resources.ZalraDorDisclaimerFrame");

        /// <summary>
        /// size changed event
        /// </summary>
        public event SizeChangedHandler FrameSizeChanged;


        /// <summary>
        /// true if size change in progress
        /// </summary>
        private bool sizing;

        /// <summary>
        /// vertical mouse position during previous move
        /// </summary>
        private int prevXY;

        /// <summary>
        /// panel that allows sizing and closing
        /// </summary>
        private controls.PanelSeperatorControl seperator;

        /// <summary>
        /// layout control
        /// </summary>
        private util.layout.LayoutControl layout;

        /// <summary>
        /// required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// constructor
        /// </summary>
        public ZalraDorDisclaimerFrame()
        {
            // These start out with no resize in progress. prevXY is only read while sizing is
            // true.
            sizing = false;
            prevXY = 0;

            InitializeComponent();
            // InitText must run after InitializeComponent, because the text elements use
            // layout.Font and are added to layout.
            InitText();
            WinUtil.InitColors(this);

            // This is set after InitColors, so it overrides whatever color that call gives the
            // separator.
            seperator.BackColor = WinUtil.ColorControl;            
        }


        #region initialization

        /// <summary>
        /// initialize text in controls
        /// </summary>
        private void InitText()
        {
            List<Element> els = new List<Element>();
            els.Add(new ElVSpace(5));
            els.Add(new ElMargin(8));

            // Resource keys 1 to 10 are tried first, then "Line1" to "Line10". A missing key is
            // skipped, so lines need not be numbered without gaps, and anything past 10 is never
            // shown.
            for (int i = 1; i <= 10; i++)
            {
                string text = res.GetStringNull(i.ToString());
                if (text == null)
                {
                    text = res.GetStringNull("Line" + i);
                    if (text == null)
                    {
                        continue;
                    }
                }

                // The user id is filled in before any tag is parsed, so a replacement value that
                // contains tags or newlines would also be split into elements.
                text = ReplaceProviderUser(text);

                // The lines from separate resource keys run on without a break between them. Only
                // a "\n" inside a text starts a new line.
                FillLines(els, text);
            }

            // All elements are added in a single call once parsing is done.
            layout.AddElements(els);            
        }

        /// <summary>
        /// replace provider user id in text with given text  if provider is one zalrador
        /// </summary>
        /// <param name="text">text to replace tokens in</param>
        /// <returns>modified text</returns>
        private string ReplaceProviderUser(string text)
        {
            if (text == null) return null;

            // When the partner returns null the "$(userid)" token stays in the text unchanged.
            string user = nntp.server.Partner.Instance.GetRewriteDisclaimer();
            if (user != null)
            {
                text = text.Replace("$(userid)", user);
            }
            return text;
        }

        /// <summary>
        /// add text lines
        /// </summary>
        /// <param name="els">list of elements</param>
        /// <param name="text">next line</param>
        private void FillLines(List<Element> els, string text)
        {
            string leading, rest;
            while (TagIndex("\n", null, ref text, out leading, out rest))
            {
                AddEmails(els, leading);

                // \n results in a new "NewLine()" element, other than that the context is the same
                ElNewLine newline = new ElNewLine();
                // Plain-text output of a line break is CRLF.
                newline.ToTextStr = "\r\n";
                els.Add(newline);
            }
            AddEmails(els, text);                                    
        }

        /// <summary>
        /// add email addresses
        /// </summary>
        /// <param name="els">list of elements</param>
        /// <param name="text">next line</param>
        private void AddEmails(List<Element> els, string text)
        {
            string leading, email;
            while (TagIndex("<email>", "</email>", ref text, out leading, out email))
            {
                // Whitespace next to an email address is trimmed away, so an email element sits
                // against its neighbours without spaces from the resource text.
                AddLinks(els, leading.TrimEnd());
                AddEmail(els, email);
                // The same trim applies to the text that follows the address.
                text = text.TrimStart();
            }
            AddLinks(els, text);
        }

        /// <summary>
        /// add links
        /// </summary>
        /// <param name="els">list of elements</param>
        /// <param name="text">next line</param>
        private void AddLinks(List<Element> els, string text)
        {
            string leading, link;
            while (TagIndex("<link>", "</link>", ref text, out leading, out link))
            {
                AddText(els, leading);
                // A link is added as a plain ElText with no click handler, unlike email addresses.
                els.Add(new ElText(layout.Font, link));
            }
            AddText(els, text);
        }

        /// <summary>
        /// add normal text if not empty
        /// </summary>
        /// <param name="els">list of elements</param>
        /// <param name="text">next line</param>
        private void AddText(List<Element> els, string text)
        {
            // Empty pieces are skipped, so text that begins or ends with a tag adds no empty text
            // elements.
            if (text.Length > 0)
            {
                els.Add(new ElText(layout.Font, text));
            }
        }

        /// <summary>
        /// add an email element
        /// </summary>
        /// <param name="els">list of elements</param>
        /// <param name="text">email text</param>
        private void AddEmail(List<Element> els, string text)
        {
            ElLink mail = new ElLink(layout.Font, text);
            mail.Clicked += new ElText.ClickedDlg(ClickedMail);
            mail.Param = text;
            // In plain-text output the address appears in parentheses, while the display shows it
            // bare.
            mail.ToTextStr = "(" + text + ")";
            els.Add(mail);
        }

        /// <summary>
        /// user clicked on email address
        /// </summary>
        /// <param name="url"></param>
        /// <param name="param2"></param>
        private void ClickedMail(string url, Object param2)
        {
            // Only text that contains '@' opens a mailto: URL. Any other text between email tags
            // does nothing when clicked.
            if (url.IndexOf('@') != -1)
            {
                WinUtil.OpenURL("mailto:" + url);
            }
        }

        #endregion

        #region utilitity functions

        /// <summary>
        /// find the text before a start tag and the text between the tags, remove both from text
        /// </summary>
        /// <param name="tagStart">start tag</param>
        /// <param name="tagEnd">end tag or null</param>
        /// <param name="text">text to look in, prefix is removed from this string</param>
        /// <param name="leading">text before the start tag</param>
        /// <param name="prefix">text between tags</param>
        /// <returns>true if found, out variables null if not found</returns>
        private bool TagIndex(string tagStart, string tagEnd, ref string text, out string leading, out string prefix)
        {
            leading = null;
            prefix = null;

            int index = text.IndexOf(tagStart);
            if (index == -1) return false;

            // With no end tag the start tag acts as a separator: prefix stays null and only the
            // text before it is returned. For "a\nb" this gives leading "a" and leaves "b" in
            // text.
            if (tagEnd == null)
            {
                leading = text.Substring(0, index);
                text = text.Substring(index + tagStart.Length);
                return true;
            }

            // Starts looking one past the start tag, so an end tag that overlaps the start tag is
            // not matched. If the end tag is missing, nothing is consumed and the caller's loop
            // stops with the whole text left as plain text.
            int end = text.IndexOf(tagEnd, index + 1);
            if (end == -1) return false;

            leading = text.Substring(0, index);
            prefix = text.Substring(index + tagStart.Length, end - (index + tagStart.Length));

            // The consumed part is cut off through the end tag, so each call advances text and the
            // calling while loops end once no further tag pair is found.
            text = text.Substring(end + tagEnd.Length);
            return true;
        }

        #endregion

        #region component designer generated code

        /// <summary>
        /// clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.seperator = new NntpApp.controls.PanelSeperatorControl();
            this.layout = new NntpApp.util.layout.LayoutControl();
            this.SuspendLayout();
            // 
            // seperator
            // 
            this.seperator.Cursor = System.Windows.Forms.Cursors.SizeNS;
            this.seperator.Dock = System.Windows.Forms.DockStyle.Top;
            this.seperator.DoPaint = true;
            this.seperator.Location = new System.Drawing.Point(0, 0);
            this.seperator.Name = "seperator";
            this.seperator.Size = new System.Drawing.Size(800, 12);
            this.seperator.TabIndex = 1;
            this.seperator.MouseDown += new System.Windows.Forms.MouseEventHandler(this.seperator_MouseDown);
            this.seperator.MouseMove += new System.Windows.Forms.MouseEventHandler(this.seperator_MouseMove);
            this.seperator.ClickClose += new System.EventHandler(this.seperator_ClickClose);
            this.seperator.MouseLeave += new System.EventHandler(this.seperator_MouseLeave);
            this.seperator.MouseUp += new System.Windows.Forms.MouseEventHandler(this.seperator_MouseUp);
            this.seperator.MouseCaptureChanged += new System.EventHandler(this.seperator_MouseCaptureChanged);
            // 
            // layout
            // 
            this.layout.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.layout.AutoScroll = true;
            this.layout.AutoScrollMargin = new System.Drawing.Size(5, 5);
            this.layout.AutoScrollMinSize = new System.Drawing.Size(0, 10);
            this.layout.BackColor = System.Drawing.SystemColors.Control;
            this.layout.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.layout.Location = new System.Drawing.Point(3, 12);
            this.layout.Name = "layout";
            this.layout.Size = new System.Drawing.Size(797, 238);
            this.layout.TabIndex = 2;
            this.layout.DoubleClick += new System.EventHandler(this.doubleclick);
            // 
            // ZalraDorDisclaimerFrame
            // 
            this.Controls.Add(this.layout);
            this.Controls.Add(this.seperator);
            this.Name = "ZalraDorDisclaimerFrame";
            this.Size = new System.Drawing.Size(800, 250);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ZalraDorDisclaimerFrame_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ZalraDorDisclaimerFrame_MouseMove);
            this.Resize += new System.EventHandler(this.ZalraDorDisclaimerFrame_Resize);
            this.MouseLeave += new System.EventHandler(this.ZalraDorDisclaimerFrame_MouseLeave);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ZalraDorDisclaimerFrame_MouseUp);
            this.ResumeLayout(false);

        }
        #endregion

        #region event handlers

        /// <summary>
        /// when close is clicked, signal closing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void seperator_ClickClose(object sender, System.EventArgs e)
        {
            SignalClose();
        }

        /// <summary>
        /// signal that the frame should be closed
        /// </summary>
        private void SignalClose()
        {
            if (FrameSizeChanged != null)
            {
                // A non-relative call with value 0 is the close signal, so the handler has to tell
                // it apart from a relative resize of 0 pixels.
                FrameSizeChanged(false, 0);
            }
        }

        /// <summary>
        /// mouse down handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void seperator_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            ProcMouseDown(e);
        }

        /// <summary>
        /// mouse up handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void seperator_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            ProcMouseUp(e);            
        }

        /// <summary>
        /// mouse move handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void seperator_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            ProcMouseMove(e);
        }

        /// <summary>
        /// mouse left handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void seperator_MouseLeave(object sender, System.EventArgs e)
        {
            ProcMouseLeave();
        }

        /// <summary>
        /// process mouse down
        /// </summary>
        /// <param name="e"></param>
        private void ProcMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (!sizing)
                {
                    // Capturing on the separator keeps move and up events coming while the pointer
                    // leaves the strip during a fast drag.
                    seperator.Capture = true;
                    sizing = true;
                    // Screen coordinates are used rather than e.Y, because the control moves while
                    // it is being resized and a client-relative position would shift with it.
                    prevXY = MousePosition.Y;
                }
            }
            else
            {
                // close if a different button is used
                SignalClose();
            }
        }

        /// <summary>
        /// process mouse up
        /// </summary>
        /// <param name="e"></param>
        private void ProcMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (sizing)
                {
                    seperator.Capture = false;
                    sizing = false;
                }
            }
        }

        /// <summary>
        /// process mouse move
        /// </summary>
        /// <param name="e"></param>
        private void ProcMouseMove(MouseEventArgs e)
        {
            if (sizing)
            {
                int y = MousePosition.Y;
                // Positive diff means the mouse moved up. Moving from screen y 500 to 480 gives
                // diff 20, so the frame should grow by 20 pixels, and the handler receives it as a
                // relative change.
                int diff = prevXY - y;
                // The base is updated on every move, so each event carries only the step since the
                // previous event, not the total since the button went down.
                prevXY = y;

                if (FrameSizeChanged != null)
                {
                    FrameSizeChanged(true, diff);
                }
            }
        }

        /// <summary>
        /// process mouse leave
        /// </summary>
        private void ProcMouseLeave()
        {            
        }

        /// <summary>
        /// process mouse out
        /// </summary>
        private void ProcMouseOut()
        {            
        }

        /// <summary>
        /// user control resized, recalculate window layout
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ZalraDorDisclaimerFrame_Resize(object sender, System.EventArgs e)
        {
            // Below 15 pixels of height the 12 pixel separator is not painted.
            seperator.DoPaint = Height >= 15;
        }

        /// <summary>
        /// user control clicked, signal closing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ZalraDorDisclaimerFrame_Click(object sender, System.EventArgs e)
        {
            SignalClose();
        }


        /// <summary>
        /// mouse down in our display
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ZalraDorDisclaimerFrame_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            ProcMouseDown(e);
        }

        /// <summary>
        /// mouse up in our display
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ZalraDorDisclaimerFrame_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            ProcMouseUp(e);
        }

        /// <summary>
        /// mouse move in our display
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ZalraDorDisclaimerFrame_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            ProcMouseMove(e);
        }

        /// <summary>
        /// mouse left from our display
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ZalraDorDisclaimerFrame_MouseLeave(object sender, System.EventArgs e)
        {
            ProcMouseLeave();
        }

        /// <summary>
        /// mouse left from our display
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ZalraDorDisclaimerFrame_MouseOut(object sender, System.EventArgs e)
        {
            ProcMouseLeave();
        }

        /// <summary>
        /// mouse capture lost, stop sizing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void seperator_MouseCaptureChanged(object sender, System.EventArgs e)
        {
            // Capture can be lost without a left button up, for example through a focus change.
            // Clearing the flag here keeps later moves from resizing the frame with a stale
            // prevXY.
            sizing = false;
        }


        /// <summary>
        /// mouse move in the text display
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void layout_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            ProcMouseMove(e);
        }

        /// <summary>
        /// mouse down in the text display
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void layout_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            ProcMouseDown(e);
        }

        /// <summary>
        /// mouse up in the text display
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void layout_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            ProcMouseUp(e);
        }

        /// <summary>
        /// double clicking on the lower panel removes the dlg
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void doubleclick(object sender, System.EventArgs e)
        {
            SignalClose();
        }

        #endregion
    }
}
