using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using NntpApp;
using NntpApp.nntp;
using NntpApp.nntp.autodl;
using NntpApp.util;
using NntpApp.wizard;

namespace NntpApp.util
{
    /// <summary>
    /// Static front end for desktop helpers. Platform work is forwarded to Implementation; layout,
    /// menu, tab and translation helpers act on Windows Forms controls directly.
    /// </summary>
    public static class WinUtil
    {
        /// <summary>
        /// Starts as a dummy so calls work before a platform implementation is assigned; replace it
        /// at startup to get real behaviour.
        /// </summary>
        public static IWinUtilImplementation Implementation = new DummyWinUtilImplementation();

        /// <summary>
        /// Replacement colours used by ChangeColor for the matching SystemColors values; InitColors
        /// applies only ColorControl and ColorControlLightLight.
        /// </summary>
        public static Color ColorControl = Color.FromArgb(240, 240, 240);
        public static Color ColorControlLight = Color.FromArgb(255, 255, 255);
        public static Color ColorControlLightLight = Color.FromArgb(255, 255, 255);
        public static Color ColorControlDark = Color.FromArgb(225, 225, 225);
        public static Color ColorControlText = Color.FromArgb(0, 0, 0);
        public static Color ColorWindow = Color.FromArgb(255, 255, 255);
        public static Color ColorWindowText = Color.FromArgb(0, 0, 0);
        public static Color ColorOuterTabPage = Color.Red;
        public static Color ColorInnerTabPage = Color.Green;
        public static Color ColorNfoBackground = Color.White;
        public static Color ColorTableBackground = Color.White;

        /// <summary>
        /// Must be set before any overload that takes no window or control, since those read the
        /// handle from it.
        /// </summary>
        public static MainWindow MainWindow;
        public static ToolTip sToolTip = new ToolTip();

        public const string SoundMailBeep = "MailBeep";
        public const string SoundAsterisk = "SystemAsterisk";
        public const string SoundExclaimation = "SystemExclaimation";

        [DllImport("user32")]
        public static extern int SetForegroundWindow(IntPtr hWnd);

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern int SendMessage(Int32 hWnd, int Msg, int wParam, int lParam);

        #region OpenURL
        public static void OpenURL(int hWnd, string url)
        {
            OpenURL(hWnd, url, String.Empty);
        }

        public static void StartApplication(string path, string parameters)
        {
            WinUtil.OpenURL(WinUtil.GetWindowHandle(), path, string.Empty, parameters);
        }

        public static void OpenURL(int hWnd, string url, string action)
        {
            OpenURL(hWnd, url, action, null);
        }

        public static void OpenURL(int hWnd, string url, string action, string parameters)
        {
            Implementation.OpenUrl(hWnd, url, action, parameters);
        }

        public static void OpenURL(string url)
        {
            OpenURL(GetWindowHandle(), url);
        }
        #endregion

        #region misc file
        public static FileInformation GetFileInformation(string path)
        {
            return Implementation.GetFileInfo(path);
        }

        public static void RevealFile(string path)
        {
            AppLog.Log("WinUtil.RevealFile " + path);
            Implementation.RevealFile(GetWindowHandle(), path);
        }

        private static void OpenFile(int hWnd, string path, string Action)
        {
            Implementation.OpenFile(hWnd, path, Action);
        }

        public static void OpenFile(int hWnd, string path)
        {
            OpenFile(hWnd, path, string.Empty);
        }

        public static void OpenFile(string path)
        {
            OpenFile(GetWindowHandle(), path, string.Empty);
        }

        public static void OpenFile(string path, string action)
        {
            OpenFile(GetWindowHandle(), path, action);
        }

        /// <summary>
        /// The handle is narrowed to 32 bits because SendMessage and the OpenURL overloads take an
        /// int.
        /// </summary>
        public static int GetWindowHandle()
        {
            return MainWindow.GetControl().Handle.ToInt32();
        }
        #endregion

        public static long GetFreeDiskSpace(string dir)
        {
            return Implementation.GetFreeDiskSpace(dir);
        }

        public static void SetBusy(bool busy)
        {
            SetBusy(null, busy);
        }

        /// <summary>
        /// A null control means the main window. A disposed control is skipped so a late call from
        /// a background thread does not touch a dead handle.
        /// </summary>
        public static void SetBusy(Control control, bool busy)
        {
            if (control == null)
                control = MainWindow.GetControl();
            if (control.IsDisposed)
                return;
            AppLog.Trace("cursor", "WinUtil.SetBusy " + control.Name + ", busy= " + busy);
            Implementation.SetBusy(control, busy);
        }

        /// <summary>
        /// Runs the work on a new thread with the busy cursor shown; finally clears the cursor even
        /// when run throws. A null run does nothing, and no cursor is shown.
        /// </summary>
        public static void SetBusy(string name, Control control, ThreadStart run)
        {
            if (run != null)
                ThreadUtil.StartThread(name, delegate
                {
                    SetBusy(control, true);
                    try
                    {
                        run();
                    }
                    finally
                    {
                        SetBusy(control, false);
                    }
                });
        }

        public static void FlashWindow(Control form, bool bInvert)
        {
            Implementation.FlashWindow(form, bInvert);
        }

        /// <summary>
        /// Leaves tray-minimized state first, so the flash is on a visible window.
        /// </summary>
        public static void FlashWindow()
        {
            PlatformSpecificNntpApp.Instance.SetMinimizedToTray(false);
            FlashWindow(MainWindow.GetControl(), true);
        }

        public static bool IsFileTypeRegistered(string extension)
        {
            return Implementation.IsFileTypeRegistered(extension);
        }

        /// <summary>
        /// Null becomes an empty string. Clipboard errors, such as another process holding it, are
        /// logged and not thrown.
        /// </summary>
        public static void SetClipboard(string text)
        {
            try
            {
                if (text == null)
                    text = "";
                Clipboard.SetDataObject((object) text);
            }
            catch (Exception e)
            {
                AppLog.Log(e);
            }
        }

        public static void PlaySound(string alias)
        {
            Implementation.PlaySystemSound(alias);
        }

        public static void PlaySoundFile(string filename)
        {
            Implementation.PlaySoundByFile(filename);
        }

        /// <summary>
        /// Hides separators that have no visible item since the previous separator. This also drops
        /// leading and doubled separators, and the trailing one is hidden after the loop. Example:
        /// [-, A, -, -, B(hidden), -] leaves only A shown.
        /// </summary>
        public static void FixContextMenuSeperators(ContextMenu ctxMenu)
        {
            bool containsVisible = false;
            MenuItem lastSeperator = null;
            foreach (MenuItem item in ctxMenu.MenuItems)
            {
                // A classic MenuItem is a separator when its text is "-".
                if (item.Text == "-")
                {
                    item.Visible = containsVisible;
                    containsVisible = false;
                    lastSeperator = item;
                }
                else if (item.Visible)
                {
                    containsVisible = true;
                    lastSeperator = null;
                }
            }
            // A separator that still ends the list, with no visible item after it, is hidden.
            if (lastSeperator != null)
                lastSeperator.Visible = false;
        }

        /// <summary>
        /// Same rule as above for ContextMenuStrip separators. count is tallied but not used.
        /// </summary>
        public static void FixContextMenuSeperators(ContextMenuStrip ctxMenu)
        {
            bool containsVisible = false;
            ToolStripSeparator lastSeperator = null;
            int count = 0;
            foreach (ToolStripItem item in ctxMenu.Items)
            {
                if (item is ToolStripSeparator)
                {
                    item.Visible = containsVisible;
                    containsVisible = false;
                    lastSeperator = (ToolStripSeparator) item;
                }
                else if (item.Visible)
                {
                    containsVisible = true;
                    lastSeperator = null;
                    count++;
                }
            }
            if (lastSeperator != null)
                lastSeperator.Visible = false;
        }

        /// <summary>
        /// Cuts text to maxLines lines and rewrites line ends as CRLF. Lone CRs are dropped. When
        /// no cut happens the box text is left unchanged.
        /// </summary>
        public static void LimitTextBoxLines(TextBox textBox, int maxLines, bool trim)
        {
            int lines = 1;
            StringBuilder sb = new StringBuilder();
            string text = trim ? textBox.Text.Trim() : textBox.Text;
            const char CR = '\r';
            const char LF = '\n';
            foreach (char c in text)
            {
                if (c == CR)
                    continue;
                if (c == LF)
                {
                    lines++;
                    // The text before the surplus LF is kept. The caret goes near its end so the
                    // kept tail scrolls into view.
                    if (lines > maxLines)
                    {
                        string trimmed = sb.ToString();
                        textBox.Text = trimmed.Trim();
                        if (trimmed.Length > 1)
                        {
                            textBox.Select(trimmed.Length - 1, 0);
                            textBox.ScrollToCaret();
                        }
                        break;
                    }
                    sb.Append(CR);
                    sb.Append(LF);
                }
                else
                    sb.Append(c);
            }
        }

        /// <summary>
        /// Lays controls out left to right from the first control's Left. An int in the list adds
        /// that many pixels of gap. Example: (label, 8, textBox) puts the text box at label.Left +
        /// label width + 8.
        /// </summary>
        public static void FixLayout(Graphics g, params object[] els)
        {
            int left = 0;
            bool first = true;
            foreach (object obj in els)
            {
                if (obj is int)
                    left += (int) obj;
                else
                {
                    if (obj is Label)
                    {
                        Label lab = (Label) obj;
                        if (first)
                            left = lab.Left;
                        else
                            lab.Left = left;
                        int w = lab.PreferredWidth;
                        lab.Width = w;
                        left += w;
                    }
                    else if (obj is CheckBox || obj is RadioButton)
                    {
                        Control cb = (Control) obj;
                        if (first)
                            left = cb.Left;
                        else
                            cb.Left = left;
                        bool wrap = true;
                        if (StringUtil.IsEmpty(cb.Text))
                            wrap = false;
                        if (wrap)
                        {
                            // 16 pixels are added to the measured text for the check or radio
                            // glyph. Controls with empty text keep their width.
                            int w = GraphicsUtil.MeasureString(g, cb.Font, cb.Text) + 16;
                            cb.Width = w;
                            left += w;
                        }
                        else
                        {
                            left += cb.Width;
                        }
                    }
                    else if (obj is Control)
                    {
                        Control tb = (Control) obj;
                        if (first)
                            left = tb.Left;
                        else
                            tb.Left = left;
                        if (obj is controls.PreferredWidthControl)
                            tb.Width = ((controls.PreferredWidthControl) obj).GetPreferredWidth();
                        left += tb.Width;
                        // Text and combo boxes get 4 extra pixels of spacing after them.
                        if (tb is TextBox)
                            left += 4;
                        else if (tb is ComboBox)
                            left += 4;
                    }

                    first = false;
                }
            }
        }

        /// <summary>
        /// Grows buttons to fit their text, never shrinks them, and sets height to 23. Width is
        /// text plus 20. Every control passed must be a Button, because the inner loops cast to it.
        /// </summary>
        public static void FixButtons(Graphics g, params Control[] buttons)
        {
            foreach (Control b in buttons)
            {
                b.Height = 23;
                int w = Math.Max(GraphicsUtil.MeasureString(g, b.Font, b.Text) + 12 + 8, b.Width);
                int dw = w - b.Width;
                if (dw != 0)
                {
                    // Right-anchored buttons grow leftward, so this button and the ones at or left
                    // of it shift left. Otherwise the buttons to the right shift right.
                    if ((b.Anchor & AnchorStyles.Right) != 0)
                    {
                        foreach (Button b2 in buttons)
                        {
                            if (b2.Left <= b.Left)
                                b2.Left -= dw;
                        }
                        b.Width = w;
                    }
                    else
                    {
                        foreach (Button b2 in buttons)
                        {
                            if (b2.Left > b.Left)
                                b2.Left += dw;
                        }
                        b.Width = w;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false for null, disposed, or when restoring throws. A minimized form is restored
        /// first because BringToFront alone leaves it minimized.
        /// </summary>
        public static bool BringToFront(Form form)
        {
            if (form == null || form.IsDisposed)
                return false;
            try
            {
                if (form.WindowState == FormWindowState.Minimized)
                    form.WindowState = FormWindowState.Normal;
                form.BringToFront();
            }
            catch
            {
                return false;
            }
            return true;
        }

        public static void AlignRight(Control control, int right)
        {
            control.Width = right - control.Left;
        }

        public static void InitColorsTabPages(Control tabControl, Color background)
        {
            InitColorsTabPages(tabControl, background, background);
        }

        /// <summary>
        /// Expects every child to be a page with at least one child of its own; Controls[0] throws
        /// otherwise.
        /// </summary>
        public static void InitColorsTabPages(Control tabControl, Color pageBackgroundColor, Color contentBackgroundColor)
        {
            foreach (Control child in tabControl.Controls)
            {
                child.BackColor = pageBackgroundColor;
                child.Controls[0].BackColor = contentBackgroundColor;
            }
        }

        /// <summary>
        /// Does nothing until Settings.Started. Recurses depth first, then lets AppSpecific adjust
        /// each control after its children.
        /// </summary>
        public static void InitColors(Control control)
        {
            if (control == null)
                return;
            if (!Settings.Started)
                return;

            if (control is Form)
            {
#if WXWIDGETS
                control.ApplyBackColor = true;
#endif
                control.BackColor = ColorControl;
            }
            
            if (control is TextBox || control is ComboBox)
                control.BackColor = ColorControlLightLight;
            
            if (control.Controls != null)
            {
                foreach (Control child in control.Controls)
                {
                    InitColors(child);
                }
            }

            AppSpecific.Instance.ModifyControls(control);
        }

        private static bool IsChangedColor(Color color)
        {
            return
                color == SystemColors.Control ||
                color == SystemColors.ControlLight ||
                color == SystemColors.ControlLightLight ||
                color == SystemColors.ControlDark ||
                color == SystemColors.ControlText ||
                color == SystemColors.Window ||
                color == SystemColors.WindowText;
        }

        private static Color ChangeColor(Color color)
        {
            if (color == SystemColors.Control)
                return ColorControl;
            if (color == SystemColors.ControlLight)
                return ColorControlLight;
            if (color == SystemColors.ControlLightLight)
                return ColorControlLightLight;
            if (color == SystemColors.ControlDark)
                return ColorControlDark;
            if (color == SystemColors.ControlText)
                return ColorControlText;
            if (color == SystemColors.Window)
                return ColorWindow;
            if (color == SystemColors.WindowText)
                return ColorWindowText;
            return color;
        }

        public static void SetRight(Control control, int right)
        {
            int width = right - control.Left;
            control.Width = Math.Max(0, width);
        }

        public static void SetBottom(Control control, int bottom)
        {
            int height = bottom - control.Top;
            control.Height = Math.Max(0, height);
        }

        /// <summary>
        /// int.MinValue in any argument keeps that current value. Returns false, with no call, when
        /// nothing would change, which avoids needless layout passes.
        /// </summary>
        public static bool SetBounds(Control control, int x, int y, int width, int height)
        {
            if (x == int.MinValue)
                x = control.Left;
            if (y == int.MinValue)
                y = control.Top;
            if (width == int.MinValue)
                width = control.Width;
            if (height == int.MinValue)
                height = control.Height;
            if (x == control.Left && y == control.Top && width == control.Width && height == control.Height)
                return false;
            control.SetBounds(x, y, width, height);
            return true;
        }

        public static void PlayPingSound()
        {
            try
            {
                PlaySound(WinUtil.SoundAsterisk);
            }
            catch (Exception e)
            {
                AppLog.Log(e);
            }
        }

        /// <summary>
        /// On Mac or Unix the OK and Cancel positions are swapped to follow that platform's order.
        /// </summary>
        public static void FixOKCancel(Control form, Control buttonOK, Control buttonCancel)
        {
            if (PlatformSpecific.Instance.IsMacOrUnix)
            {
                SwitchButtonPosition(buttonOK, buttonCancel);
            }
        }

        public static void SwitchButtonPosition(Control a, Control b)
        {
            if (a != null && b != null)
            {
                Rectangle r = a.Bounds;
                Rectangle r2 = b.Bounds;

                a.Bounds = r2;
                b.Bounds = r;
            }
        }

        /// <summary>
        /// Makes the tab control show exactly the pages in tabs, in order, reusing pages already
        /// present. Walks both lists with ot over tabs and ct over shown pages.
        /// </summary>
        public static void SyncTabPages(TabControl tabControl, List<TabPage> tabs)
        {
            int ot = 0, ct = 0;
            for (;;)
            {
                if (ot >= tabs.Count)
                {
                    int count = tabControl.TabPages.Count - tabs.Count;
                    for (int i = 0; i < count; i++)
                        tabControl.TabPages.RemoveAt(tabControl.TabPages.Count - 1);
                    break;
                }
                if (ct >= tabControl.TabPages.Count)
                {
                    for (int i = ot; i < tabs.Count; i++)
                        tabControl.TabPages.Add(tabs[i]);
                    break;
                }
                if (tabControl.TabPages[ct].Equals(tabs[ot]))
                {
                    ot++;
                    ct++;
                    continue;
                }
                // A shown page that is wanted later is removed here so it can be met again at its
                // right spot. The loop continues without advancing ot.
                if (tabControl.TabPages.Contains(tabs[ot]))
                {
                    tabControl.TabPages.RemoveAt(ct);
                    continue;
                }
                tabControl.TabPages.Insert(ct, tabs[ot]);
                ot++;
                ct++;
            }
        }

        public static Color ToColor(XColor color)
        {
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public static XColor ToXColor(Color color)
        {
            return XColor.FromArgb(color.A, color.R, color.G, color.B);
        }

        public static void Translate(XResource resource, params Control[] controls)
        {
            foreach (Control control in controls)
            {
                if (control != null)
                {
                    string text = resource.GetString(control.Name);
                    if (control is LinkLabel)
                        TranslateLinkLabel((LinkLabel) control, text);
                    else
                        control.Text = text;
                }
            }
        }

        public static void Translate(XResource resource, ToolStripMenuItem item, string name)
        {
            string text = resource.GetString(name);
            if (item != null)
                item.Text = text;
        }

        /// <summary>
        /// Braces mark the link span; they are removed and the area is set to the text between
        /// them. Example: "See {help} now" gives "See help now" with link at 4, length 4. Without a
        /// valid pair the whole text is the link.
        /// </summary>
        public static void TranslateLinkLabel(LinkLabel linkLabel, string text)
        {
            int lb = text.IndexOf('{');
            int le = text.IndexOf('}');
            if (lb != -1 && le != -1 && lb < le)
            {
                text = text.Replace("{", string.Empty).Replace("}", String.Empty);
                // le is moved back one because removing "{" shifts the closing position left by
                // one.
                le--;
            }
            else
            {
                lb = 0;
                le = text.Length;
            }
            linkLabel.Text = text;
            linkLabel.LinkArea = new LinkArea(lb, le - lb);
        }

        public static void Translate(XResource resource, MenuItem item, string name)
        {
            string text = resource.GetString(name);
            if (item != null)
            {
                item.Text = text;
                if (string.IsNullOrEmpty(item.Name))
                    item.Name = name;
            }
        }

        public static bool DeleteFileUsingRecycleBin(string filePath)
        {
            return Implementation.DeleteFileUsingRecycleBin(filePath);
        }

        public static void InheritBackColor(Control parent, Control child)
        {
            if (parent != null && child != null)
            {
                child.BackColor = parent.BackColor;
                // Keeps following the parent later; the handler stays on the parent for its
                // lifetime.
                parent.BackColorChanged += delegate { child.BackColor = parent.BackColor; };
            }
        }
    }
}
