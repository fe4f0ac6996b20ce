/*
 * Renders a thread of news messages as one scrolling list of layout elements and lets the user
 * reply to any of them. AddMessages turns each Message into a header box (author, subject, date),
 * a body and a reply link. It collects these in a list and hands the list to layoutControl in one
 * call. Body lines are decoded, grouped into normal, quoted and signature runs, then split into
 * links, smiley images and colored text. The El* marker classes share geometry through their ElBox
 * or ElBodyStart during Layout, so each marker must come after the element it refers to in the
 * list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Drawing;
using System.Windows.Forms;

using NntpApp;
using NntpApp.util;
using NntpApp.util.layout;

using NntpApp.nntp;
using NntpApp.nntp.chat;

namespace NntpApp.forms
{
	public class DiscussionForm : Form
	{
		private LayoutControl layoutControl;
		/// <summary>
		/// Underlined copy of the form font, shared by every link element; it is not in components,
		/// so Dispose releases it explicitly.
		/// </summary>
		private Font fontLink;
		private System.ComponentModel.IContainer components = null;

		static XResource res = new XResource("DiscussionForm");
		static ImageObject imageReply = new ImageObject("reply.png");

		/// <summary>
		/// Kind of a run of body lines; AddText picks the text color from it.
		/// </summary>
		private enum MsgTextType
		{
			Normal = 0,
			Quote = 1,
			SigTag = 2
		}

		public DiscussionForm()
		{
			InitializeComponent();

			// Must follow InitializeComponent, which sets Font to 9.75pt Microsoft Sans Serif;
			// fontLink is derived from that font.
			fontLink = new Font(Font, FontStyle.Underline);
            // AddMessages later replaces this title with the first message's subject.
            Text = res["Title"];
			Icon = ZalraDor.forms.ZalraDorForm.AppIcon;
		}

		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				fontLink.Dispose();
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		void InitializeComponent()
		{
            this.layoutControl = new LayoutControl();
            this.SuspendLayout();
            // 
            // layoutControl
            // 
            this.layoutControl.AutoScroll = true;
            this.layoutControl.AutoScrollMargin = new System.Drawing.Size(5, 5);
            this.layoutControl.AutoScrollMinSize = new System.Drawing.Size(0, 10);
            this.layoutControl.BackColor = System.Drawing.Color.White;
            this.layoutControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.layoutControl.Location = new System.Drawing.Point(0, 0);
            this.layoutControl.Name = "layoutControl";
            this.layoutControl.Size = new System.Drawing.Size(600, 574);
            this.layoutControl.TabIndex = 0;
            this.layoutControl.KeyDown += new System.Windows.Forms.KeyEventHandler(this.layoutControl_KeyDown);
            this.layoutControl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.layoutControl_MouseDown);
            // 
            // DiscussionForm
            // 
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(600, 574);
            this.Controls.Add(this.layoutControl);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.Name = "DiscussionForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Discussions";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDown);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DiscussionForm_MouseDown);
            this.Click += new System.EventHandler(this.DiscussionForm_Click);
            this.DoubleClick += new System.EventHandler(this.btClose_Click);
            this.Closed += new System.EventHandler(this.DiscussionForm_Closed);
            this.ResumeLayout(false);

		}
		#endregion
        
        /// <summary>
        /// Set once, so only the very first message added over all calls sets the window title.
        /// </summary>
        private bool _bTitleSet = false;

        /// <summary>
        /// Appends elements for each message in order. Returns false if the form was disposed
        /// during the loop or an exception was logged; in both cases an exception or return before
        /// AddElements leaves layoutControl unchanged for this batch.
        /// </summary>
        public bool AddMessages(List<Message> msgs)
        {
            try
            {
                List<Element> els = new List<Element>();
                foreach (Message msg in msgs)
                {
                    // The Closed handler disposes the form, so a closed form stops here instead of
                    // touching a disposed control.
                    if (IsDisposed)
                        return false;
                    if (!_bTitleSet)
                    {
                        Text = msg.Subject;
                        _bTitleSet = true;
                    }
                    // ElBoxEnd must follow the head lines: its Layout computes the box height that
                    // ElBox.Paint uses.
                    ElBox box = new ElBox();
                    els.Add(box);
                    AddHeadLine(els, box, res.GetString("Author"), msg.Author);
                    AddHeadLine(els, box, res.GetString("Subject"), msg.Subject);
                    AddHeadLine(els, box, res.GetString("Date"), NntpUtil.FormatDate(msg.Date));

                    els.Add(new ElBoxEnd(box));
                    // ElBodyEnd restores the margins this element saves, so the pair brackets the
                    // indented body.
                    ElBodyStart elBodyStart = new ElBodyStart();
                    els.Add(elBodyStart);

                    AddMessage(els, msg.Lines);
                    els.Add(new ElNewLine());

                    AddButtons(els, msg);

                    els.Add(new ElNewLine());
                    els.Add(new ElBodyEnd(elBodyStart));
                }
                layoutControl.AddElements(els);
                return true;
            }
            catch (Exception x)
            {
                AppLog.Log("DiscussionForm.AddMessages", x);
                return false;
            }
        }

        /// <summary>
        /// Groups consecutive lines of the same kind into one buffer and flushes it when the kind
        /// changes. After a line equal to "-- " the kind stays SigTag for every remaining line,
        /// because only Normal and Quote are recomputed. Example: "hi", "&gt; q", "-- ", "bob"
        /// gives Normal "hi\n", Quote "&gt; q\n", SigTag "-- \nbob\n".
        /// </summary>
        private void AddMessage(List<Element> els, string[] a)
        {
            StringBuilder sbStr = new StringBuilder();
            MsgTextType type = MsgTextType.Normal;

            int curLen = 0;
            foreach (string s in a)
            {
                string str = Unquote(s);

                curLen += str.Length;
                // Stops once the decoded text passes 131072 characters; the line that crosses the
                // limit is dropped too.
                if (curLen > 128 * 1024)
                    break;
                MsgTextType ct = type;

                if (str == "-- ")
                    ct = MsgTextType.SigTag;
                else if (ct == MsgTextType.Normal || ct == MsgTextType.Quote)
                    ct = IsQuote(str) ? MsgTextType.Quote : MsgTextType.Normal;

                if (type != ct)
                {
                    AddText(els, sbStr, type);
                    type = ct;
                }
                sbStr.Append(str);
                sbStr.Append('\n');
            }
            AddText(els, sbStr, type);
        }

        private void AddText(List<Element> els, StringBuilder sbStr, MsgTextType type)
        {
            if (sbStr.Length == 0)
            {
                return;
            }
            string s = sbStr.ToString();
            sbStr.Length = 0;

            while (true)
            {
                int startPos = FindStartPos(s, AppLink.LinkStarts);
                if (startPos == -1)
                {
                    AddSmilies(els, s, type);
                    break;
                }
                AddSmilies(els, s.Substring(0, startPos), type);

                int endPos = FindLinkEnd(s, startPos);
                AddLinkOrText(els, s.Substring(startPos, endPos - startPos), type);
                s = s.Substring(endPos);
            }
        }

        /// <summary>
        /// Returns the smallest index in a of any string in b, or -1 when none occurs.
        /// </summary>
        private static int FindStartPos(string a, string[] b)
        {
            int posMin = -1;
            foreach (string s in b)
            {
                int pos = a.IndexOf(s);
                if (pos != -1)
                {
                    if (posMin == -1 || pos < posMin)
                        posMin = pos;
                }
            }
            return posMin;
        }

        /// <summary>
        /// Asks Smiley for the first smiley in the remaining text with its position and length.
        /// Text before it becomes an ElText and the smiley an ElImage, and the scan continues after
        /// it. When none is found the rest is added as plain text.
        /// </summary>
        private void AddSmilies(List<Element> els, string a, MsgTextType type)
        {
            if (a.Length == 0)
            {
                return;
            }
            int pos = 0, length = 0;  
            while (a.Length > 0)
            {
                Image img = (Image)Smiley.Instance.FindSmiley(a, out pos, out length);
                if (img == null)
                    break;
                if (pos > 0)
                    AddText(els, a.Substring(0, pos), type);

                els.Add(new ElImage(img, false, 3));
                a = a.Substring(pos + length);
            }
            if (a.Length > 0)
            {
                AddText(els, a, type);
            }
        }

        /// <summary>
        /// Normal text keeps the control's default color; quotes are midnight blue and signatures
        /// dim gray.
        /// </summary>
        private void AddText(List<Element> els, string a, MsgTextType type)
        {
            ElText txL = new ElText(Font, a);
            if (type == MsgTextType.Quote)
            {
                txL.ColorTextNormal = Color.MidnightBlue;
            }
            else if (type == MsgTextType.SigTag)
            {
                txL.ColorTextNormal = Color.DimGray;
            }
            els.Add(txL);
        }

        private void AddLinkOrText(List<Element> els, string a, MsgTextType type)
        {
            if (a.Length == 0)
            {
                return;
            }
            bool bIsLink = true;

            // Check for a plain host name
            const string strHttp = "http://";
            if (a.StartsWith(strHttp) && !IsIPAdr(HostPart(a.Substring(strHttp.Length))))
                bIsLink = false;

            if (bIsLink)
            {
                ElLink l = new ElLink(fontLink, a);
                l.Param = a;
                l.Clicked += new ElText.ClickedDlg(LinkClicked);
                els.Add(l);
            }
            else
            {
                AddSmilies(els, a, type);
            }
        }

        /// <summary>
        /// Text up to the first '/', ':', '?' or '#'; "host:80/x" gives "host".
        /// </summary>
        private static string HostPart(string a)
        {
            int pos = a.IndexOfAny(new char[] { '/', ':', '?', '#' });
            return pos == -1 ? a : a.Substring(0, pos);
        }

        /// <summary>
        /// True only for a non-empty string made entirely of ASCII letters, digits, '.' and '-'.
        /// </summary>
        private static bool IsIPAdr(string a)
        {
            if (StringUtil.IsEmpty(a))
                return false;
            foreach (char c in a)
            {
                if (c >= 'a' && c <= 'z')
                    continue;
                if (c >= 'A' && c <= 'Z')
                    continue;
                if (c >= '0' && c <= '9')
                    continue;
                if (c == '.' || c == '-')
                    continue;
                return false;
            }
            return true;
        }

        /// <summary>
        /// b is the Param set in AddLinkOrText, which is the link text itself.
        /// </summary>
        private void LinkClicked(string a, object b)
        {
            if (b != null)
                ChatUtilWindows.OpenLink((string)b);
        }

        /// <summary>
        /// Index of the first whitespace at or after b, or a.Length when there is none.
        /// </summary>
        private int FindLinkEnd(string a, int b)
        {
            while (b < a.Length)
            {
                if (Char.IsWhiteSpace(a, b))
                    break;
                b++;
            }
            return b;
        }

        
        /// <summary>
        /// Emits one header row: the right-aligned label goes in the fixed left column, and the
        /// value in the column to its right.
        /// </summary>
        private void AddHeadLine(List<Element> els, ElBox box, string name, string a)
        {
            els.Add(new ElBoxStart(box));

            ElText tx = new ElText(Font, name);
            tx.HAlign = HAlignEnum.Right;
            els.Add(tx);

            els.Add(new ElBoxNextColumn(box));
            els.Add(new ElText(Font, a));

            els.Add(new ElBoxEndColumn(box));
        }
        /// <summary>
        /// The reply link carries the whole Message as its Param, and btReply_Click reads it back
        /// from there.
        /// </summary>
        private void AddButtons(List<Element> els, Message msg)
        {
            els.Add(new ElImage((Image)imageReply, false, 3));
            ElLink btReply = new ElLink(fontLink, res.GetString("Reply"));
            btReply.Param = msg;
            btReply.Clicked += new ElText.ClickedDlg(btReply_Click);
            btReply.ToTextStr = null;
            els.Add(btReply);
        }

        private void OnKeyDown(Object a, KeyEventArgs b)
        {
            if( b.KeyCode == Keys.Escape)
                Close();
        }

        private void btClose_Click(object a, System.EventArgs b)
        {
            Close();
        }

        private void DiscussionForm_Click(object a, System.EventArgs b)
        {
        }

        private void DiscussionForm_MouseDown(object a, System.Windows.Forms.MouseEventArgs b)
        {
            if (b.Button == System.Windows.Forms.MouseButtons.Middle)
                Close();
        }

        /// <summary>
        /// Disposing on close means a closed form cannot be shown again; AddMessages checks
        /// IsDisposed for this reason.
        /// </summary>
        private void DiscussionForm_Closed(object a, System.EventArgs b)
        {
            Dispose();
        }

        /// <summary>
        /// True when the first non-whitespace character is '&gt;' or '|'. Empty or all-whitespace
        /// lines are not quotes, so a blank line inside a quote starts a Normal run.
        /// </summary>
        private static bool IsQuote(string a)
        {
            foreach (char c in a)
            {
                if (c == '>' || c == '|')
                    return true;
                if (Char.IsWhiteSpace(c))
                    continue;
                return false;
            }
            return false;
        }

        private void layoutControl_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                Close();
        }

        private void layoutControl_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Middle)
                Close();
        }

        /// <summary>
        /// Plain data built by ToMessage and used both for rendering and for building a reply.
        /// </summary>
        public class Message
        {
            public string Author;
            public string Subject;
            public DateTime Date;
            public string[] Lines;
            public string MessageID;
            public string Newsgroup;
        }

        /// <summary>
        /// b is the Message from AddButtons. The reply gets the same newsgroup, a reply subject,
        /// the replied message's ID and the quoted body.
        /// </summary>
        private void btReply_Click(string a, object b)
        {
            Message fm = (Message)b;
            WriteMessageForm newMsg = new WriteMessageForm(
                fm.Newsgroup,
                MakeSubject(fm.Subject), 
                fm.MessageID, 
                MakeBody(fm));
            newMsg.Show();
        }
        /// <summary>
        /// Lines that start with '&gt;' after trimming get another '&gt;' with no space and lose
        /// their surrounding whitespace; other lines get "&gt; " prefixed. Example: "&gt; hi"
        /// becomes "&gt;&gt; hi" and "hi" becomes "&gt; hi".
        /// </summary>
        private string MakeBody(Message msg)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(msg.Author + " writes:" + StringUtil.CR);
            sb.Append(StringUtil.CR);
            foreach (string line in msg.Lines)
            {
                if (line.Trim().StartsWith(">"))
                {
                    sb.Append(">");
                    sb.Append(line.Trim());
                }
                else
                {
                    sb.Append("> ");
                    sb.Append(line);
                }
                sb.Append(StringUtil.CR);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Strips any number of leading "re:" or "aw:" prefixes, ignoring case, then adds one
        /// localized prefix. Example: "Re: AW: re:Test" becomes "AW: re:Test", then "re:Test", then
        /// "Test", and finally res "Re" + ": Test".
        /// </summary>
        private static String MakeSubject(String subj)
        {
            String s = subj.ToLower();
            while (true)
            {
                if (s.StartsWith("re:"))
                {
                    subj = subj.Substring("re:".Length).Trim();
                    s = subj.ToLower();
                }
                else if (s.StartsWith("aw:"))
                {
                    subj = subj.Substring("aw:".Length).Trim();
                    s = subj.ToLower();
                }
                else
                    break;
            }
            return res.GetString("Re") + ": " + subj;
        }
        /// <summary>
        /// Lines come from splitting the raw body; the newsgroup is resolved through the article
        /// from the one passed in.
        /// </summary>
        public static Message ToMessage(Article article, string body, string newsgroup)
        {
            Message msg = new Message();
            msg.Author = NntpUtil.FormatAuthor(article.Author);
            msg.Subject = NntpUtil.FormatSubject(article).Text;
            msg.Lines = StringUtil.SplitLines(body);
            msg.Date = article.Date;
            msg.Newsgroup = article.GetNewsgroup(newsgroup);
            msg.MessageID = article.MessageID;
            return msg;
        }

        /// <summary>
        /// Decodes each "=" followed by two hex digits into one character. Example: "caf=E9"
        /// becomes "café", with 0xE9 = 233. A trailing "=" or "=4" stays literal, and lines without
        /// '=' are returned unchanged.
        /// </summary>
        private string Unquote(string s)
        {
            if (s.IndexOf('=') == -1)
                return s;

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '=' && i < s.Length - 2
                    && IsHex(s[i + 1]) && IsHex(s[i + 2]))
                {
                    sb.Append((char)((H(s[i + 1]) << 4) | H(s[i + 2])));
                    i += 2;
                }
                else
                {
                    sb.Append(s[i]);
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// Value of one hex digit; it returns 0 for other characters but is only called after
        /// IsHex.
        /// </summary>
        private int H(char c)
        {
            if (c >= '0' && c <= '9')
                return c - '0';
            if (c >= 'a' && c <= 'f')
                return c - 'a' + 10;
            if (c >= 'A' && c <= 'F')
                return c - 'A' + 10;
            return 0;
        }
        private bool IsHex(char c)
        {
            return c >= '0' && c <= '9' || c >= 'a' && c <= 'f' || c >= 'A' && c <= 'F';
        }

    }

    /// <summary>
    /// Background of a header box. Layout records the row's margins and top edge; ybot, the height,
    /// is filled in later by ElBoxEnd.Layout before painting.
    /// </summary>
    class ElBox : Element
    {
        public int xl, xr, ytop, xBox, width, ybot;
        
        public override void Layout(LayoutContext lc)
        {
            xl = lc.Left;
            xr = lc.Right;
            ytop = lc.CurY;
            xBox = lc.Left;
            width = lc.Right - lc.Left;

            lc.CurX = lc.Left;
            lc.CurY += 2; // space for drawing
        }

        public override void Paint(LayoutContext lc)
        {
            using (Brush brush = new SolidBrush(WinUtil.ColorControl))
            {
                lc.Graphics.FillRectangle(brush,
                    xBox + lc.OffX, ytop + lc.OffY, 
                    width, ybot);
            }
            using (Pen p = new Pen(WinUtil.ColorControlDark))
            {
                // Width minus one keeps the right border line inside the filled area.
                lc.Graphics.DrawRectangle(p,
                    xBox + lc.OffX, ytop + lc.OffY, 
                    width - 1, ybot);
            }
        }
    }
    class ElBoxStart : Element
    {
        private ElBox _elBox;
        public ElBoxStart(ElBox elBox)
        {
            _elBox = elBox;
        }
        /// <summary>
        /// The label column is a fixed 60 pixels wide from the box's left edge.
        /// </summary>
        public override void Layout(LayoutContext lc)
        {
            lc.Left = _elBox.xl;
            lc.Right = _elBox.xl + 60;
            lc.CurX = lc.Left;
        }
    }
    class ElBoxNextColumn : Element
    {
        private ElBox _elBox;
        public ElBoxNextColumn(ElBox elBox)
        {
            _elBox = elBox;
        }
        public override void Layout(LayoutContext lc)
        {
            // The value column starts 70 pixels in, leaving a 10 pixel gap after the label column,
            // and ends 10 pixels short of the box's right edge.
            lc.Left = _elBox.xl + 70;
            lc.Right = _elBox.xr - 10;
            lc.CurX = lc.Left;
        }
        public override string ToText()
        {
            return " ";
        }
    }
    class ElBoxEndColumn : Element
    {
        private ElBox _elBox;
        public ElBoxEndColumn(ElBox elBox)
        {
            _elBox = elBox;
        }
        public override void Layout(LayoutContext lc)
        {
            lc.NextLine();
        }
        public override string ToText()
        {
            return "\r\n";
        }
    }
    class ElBoxEnd : Element
    {
        private ElBox _elBox;

        public ElBoxEnd(ElBox elBox)
        {
            _elBox = elBox;
        }

        /// <summary>
        /// Restores the box's margins, adds 2 pixels of bottom padding and stores the height
        /// relative to the top. Example: ytop 100 and CurY 160 after the rows gives CurY 162 and
        /// ybot 62.
        /// </summary>
        public override void Layout(LayoutContext lc)
        {
            lc.Left = _elBox.xl;
            lc.Right = _elBox.xr;
            lc.CurY += 2;

            _elBox.ybot = lc.CurY - _elBox.ytop;
        }
        public override string ToText()
        {
            return "\r\n";
        }
    }

    class ElBodyStart : Element
    {
        public int xl, xr;

        /// <summary>
        /// Saves the current margins for ElBodyEnd, narrows both sides by 8 pixels and moves down
        /// 12 pixels before the body text.
        /// </summary>
        public override void Layout(LayoutContext lc)
        {
            xl = lc.Left;
            xr = lc.Right;

            int p = 8;
            lc.Left = lc.Left + p;
            lc.Right = lc.Right - p;
            lc.CurX = lc.Left;

            int q = 12;
            lc.CurY = lc.CurY + q;
        }
    }
    class ElBodyEnd : Element
    {
        private ElBodyStart _elBodyStart;

        public ElBodyEnd(ElBodyStart elBodyStart)
        {
            _elBodyStart = elBodyStart;
        }

        /// <summary>
        /// Puts back the margins saved by its ElBodyStart and adds 12 pixels of space below the
        /// message.
        /// </summary>
        public override void Layout(LayoutContext lc)
        {
            lc.Left = _elBodyStart.xl;
            lc.Right = _elBodyStart.xr;
            lc.CurX = lc.Left;
            lc.CurY += 12;
        }
        public override string ToText()
        {
            return "\r\n";
        }
    }

}
