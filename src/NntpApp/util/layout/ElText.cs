using System;
using System.Collections.Generic;
using System.Text;
using NntpApp.nntp;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace NntpApp.util.layout {
    // A text element that in a great way is similar to System.Windows.Forms.Label.
    // The rendering of the text goes through a number of steps:
    //
    // Layout() is called to position all elements on the page. The text
    // element will then split itself into line layouts that makes up the element.
    // During this stage ElText may call LayoutContext.NextLine() if it needs to.
    //
    // Then after the page has been layouted, the page is then Paint:ed. The 
    // ElText element will render it's text in multiple parts, to do this it 
    // checks the current selection to determine if it
    // needs to draw any colored rectangle background besides the text.
    public class ElText : Element {
        public delegate void ClickedDlg(string text, object param);

        public event ClickedDlg Clicked; // Click event triggered by MouseClick
        public HAlignEnum HAlign;
        public int OffsetY; // Y-offset, ugly workaround for Label control bug
        public object Param; // User supplied param passed to the Clicked event

        public Cursor Cursor = Cursors.IBeam;
        public Color ColorTextNormal = Color.Black;
        private Color ColorTextSelect = SystemColors.HighlightText;
        public Color ColorTextMouseOver = Color.Transparent;
        public Color ColorBackNormal = Color.Transparent;
        private Color ColorBackSelect = SystemColors.Highlight;
        private Color ColorBackSelectNoFocus = SystemColors.InactiveCaption;
        public int LineSpacing = 3;
        public bool CanSelectText = true; // If false, text cannot not be selected

        protected List<LineLayout> lineLayouts = new List<LineLayout>();
        protected Font font;
        protected String text;                // Normalized text
        protected String[] textLines;         // Text split in lines
        protected int[] textLinesIdx;         // The start index of each line
        protected int lineHeight;             // Height of each line in pixels
        protected int posX, posY;             // Position of the entire element, set in Layout
        protected int width, height;          // Total dimensions of the element, filled in CalcDimensions 
        protected bool isSelected;            // If the element is highlighted or not
        protected int selStart;               // First char that is selected if IsSelected is true
        protected int selEnd;                 // Last char that is selected if IsSelected is true
        protected bool mouseOver;             // If mouse is over this element
        protected bool selecting;             // True while dragging mouse
        protected int selectingStartIdx;      // Start index for when mouse was first down
        protected static readonly StringFormat StrFormat = InitStringFormat();
        protected static readonly CharacterRange EmptyCharacterRange = new CharacterRange(0, 0);

        public ElText(Font font, String text) {
            if (text == null) {
                text = String.Empty;
            }
            text = CleanupText(text);
            
            this.font = font;
            this.text = text;

            SplitLines(this.text);
            
            this.ToTextStr = this.text;
        }

        /// <summary>
        /// Lays out each '\n'-separated line in turn. Each line after the first starts a new layout
        /// line. Any line too wide to fit is handed to LineBreakText.
        /// </summary>
        public override void Layout(LayoutContext ctx) {
            posX = ctx.Left;
            posY = ctx.CurY;

            // Compensate for the fact that the bounds returned by GetBounds does not
            // seem to include the full bottom pixels, due most likely to anti-aliasing.
            this.lineHeight = (int)font.GetHeight(ctx.Graphics) + LineSpacing;

            bool firstLine = true;

            lineLayouts.Clear();
            for (int i = 0; i < textLines.Length; i++) {
                String line = textLines[i];
                SizeF size = ctx.Graphics.MeasureString(line, this.font, Int32.MaxValue, StrFormat);
                int width = (int)size.Width;

                if (firstLine) {
                    firstLine = false;
                }
                else {
                    // Go to next line
                    ctx.NextLine(lineHeight);
                }

                if (ctx.FitsInLine(width)) {
                    ctx.MaxHeight(lineHeight);

                    // The whole line fits inside the current line
                    // Create a layout element representing it
                    LineLayout lineLayout = new LineLayout();
                    lineLayout.Text = line;
                    lineLayout.TextIdx = textLinesIdx[i];

                    lineLayout.PosX = ctx.CurX;
                    if (HAlign == HAlignEnum.Right) {
                        // Align right
                        lineLayout.PosX = ctx.Right - width;
                    }
                    else if (HAlign == HAlignEnum.Center) {
                        // Center
                        lineLayout.PosX = (ctx.CurX + (ctx.Right - ctx.CurX - width) / 2);
                    }

                    lineLayout.PosY = ctx.CurY;
                    lineLayout.Width = width;
                    lineLayout.Height = lineHeight;

                    lineLayouts.Add(lineLayout);

                    ctx.MaxHeight(lineHeight);
                    ctx.CurX += width;
                }
                else {
                    // Split line in several parts
                    LineBreakText(ctx, line, textLinesIdx[i]);
                }
            }

            CalcDimensions();
        }

        /// <summary>
        /// Breaks a line that is too wide into pieces that each fit on a layout line. Whitespace at
        /// a break is skipped and is not kept in any piece. textIdx is the line's start offset in
        /// the normalized text, so each piece can map back to its selection indexes.
        /// </summary>
        protected virtual void LineBreakText(LayoutContext ctx, String line, int textIdx) {
            int textPos = 0;
            bool firstLine = true;
            bool breakDone = false;

            while (textPos < line.Length) {
                if (firstLine) {
                    firstLine = false;
                }
                else {
                    ctx.NextLine(lineHeight);
                }

                // Find the longest range we can layout
                CharacterRange range = GetLineRange(ctx, textPos, line);
                if (range.Length > 0) {
                    String text = line.Substring(range.First, range.Length);
                    SizeF size = ctx.Graphics.MeasureString(text, this.font, Int32.MaxValue, StrFormat);
                    int width = (int)size.Width;

                    LineLayout layout = new LineLayout();
                    layout.Text = text;
                    layout.TextIdx = textIdx + range.First;
                    layout.PosX = ctx.CurX;
                    layout.PosY = ctx.CurY;
                    layout.Width = width;
                    layout.Height = lineHeight;
                    lineLayouts.Add(layout);

                    ctx.MaxHeight(lineHeight);
                    ctx.CurX += width;
                    textPos += range.Length;
                }
                else {
                    // The first word does not fit. Let it snap to the next
                    // line and scroll, unless we have already done that
                    if (!breakDone && ctx.CurX > ctx.Left) {
                        breakDone = true;
                        firstLine = true;
                        ctx.NextLine(lineHeight);
                        continue;
                    }

                    // Ok, no more mr nice guy, we break the word
                    // Find the part that fits in current ctx.Width
                    int endSpace = GetIndexSpace(line, textPos);
                    String chars = line.Substring(textPos, endSpace - textPos);

                    LineLayout layout = new LineLayout();
                    layout.Text = chars;
                    layout.TextIdx = textIdx + textPos;
                    layout.PosX = ctx.CurX;
                    layout.PosY = ctx.CurY;
                    layout.Width = ctx.Right - ctx.Left;
                    layout.Height = lineHeight;
                    lineLayouts.Add(layout);

                    firstLine = false;
                    ctx.CurX += layout.Width;
                    textPos = endSpace;
                }

                // Skip forward to next non-whitespace
                while (textPos < line.Length && Char.IsWhiteSpace(line, textPos)) {
                    textPos++;
                }

                if (textPos >= line.Length) {
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the index of the next whitespace at or after start, or the line length when
        /// there is none.
        /// </summary>
        private int GetIndexSpace(String line, int start) {
            for (int i = start; i < line.Length; i++) {
                if (Char.IsWhiteSpace(line, i)) {
                    return i;
                }
            }
            return line.Length;
        }

        /// <summary>
        /// Returns the longest range starting at start that ends at a word boundary and fits on the
        /// current line. It measures up to 15 candidate ranges per pass, because measuring text is
        /// costly.
        /// </summary>
        private CharacterRange GetLineRange(LayoutContext ctx, int start, String line) {
            if (ctx.CurX > ctx.Right && ctx.CurX > ctx.Left) {
                return EmptyCharacterRange;
            }

            int minLen = 1; // Try at least 1 character at a time
            CharacterRange lastRange = EmptyCharacterRange;

            while (true) {
                CharacterRange[] cr = GetCharacterRanges(ctx, start, minLen, line, 15);
                if (cr.Length == 0) {
                    break;
                }

                Region[] measureChar = Measure(ctx, line, cr);

                // Measure each range one by one. If it is too wide then return
                try {
                    for (int i = 0; i < measureChar.Length; i++) {
                        int charWidth = (int)measureChar[i].GetBounds(ctx.Graphics).Width;
                        if (!ctx.FitsInLine(charWidth)) {
                            return lastRange;
                        }

                        lastRange = cr[i];
                    }
                }
                finally {
                    Dispose(measureChar);
                }

                // minLen = end position of last character
                minLen = cr[cr.Length - 1].Length + 1;
            }

            // The whole string fits nicely on the current line!
            return new CharacterRange(start, line.Length - start);
        }

        private static void Dispose(Region[] regions) {
            foreach (Region r in regions) {
                r.Dispose();
            }
        }

        /// <summary>
        /// Builds candidate ranges that all begin at start and end at word boundaries. An ideogram
        /// ends a word by itself, so CJK text can break between any two of its characters. A range
        /// is added only when it ends at or after minLen.
        /// </summary>
        private CharacterRange[] GetCharacterRanges(LayoutContext ctx, int start, int minLen, String line, int count) {
            List<CharacterRange> ranges = new List<CharacterRange>();

            int lineLen = line.Length - start;
            int currentStart = Math.Max(0, minLen - 1);
            bool specialCase = false;

            // Start checking after "minLen", that is where we stopped last time
            for (int i = currentStart; i < lineLen; i++) {
                char ch = line[start + i];

                if (StringUtil.IsIdeogramChar(ch)) {
                    // Begin or End of Ideogram word
                    if (i >= minLen) {
                        ranges.Add(new CharacterRange(start, i));

                        if (ranges.Count >= count) {
                            break;
                        }
                    }

                    specialCase = true;
                }
                else if (Char.IsWhiteSpace(ch)) {
                    if (specialCase && i >= minLen) {
                        ranges.Add(new CharacterRange(start, i));
                        specialCase = false;
                        if (ranges.Count >= count) {
                            break;
                        }
                    }
                }
                else {
                    specialCase = true;
                }
            }
            // The rest of the line is offered as the last candidate, so a final word with no
            // trailing whitespace can still fit.
            if (specialCase && ranges.Count < count && lineLen >= minLen) {
                ranges.Add(new CharacterRange(start, lineLen));
            }
            return ranges.ToArray();
        }
      
        // Calculate the width and height for the whole element
        protected void CalcDimensions() {
            int x = posX;
            int y = posY;

            foreach (LineLayout layout in lineLayouts) {
                x = Math.Max(x, layout.PosX + layout.Width);
                y = Math.Max(y, layout.PosY + layout.Height);
            }

            this.width = (x - posX);
            this.height = (y - posY);
        }

        protected class LineLayout {
            public String Text;
            public int TextIdx;
            public int PosX;
            public int PosY;
            public int Width;
            public int Height;
        }

        protected virtual Region[] Measure(LayoutContext ctx, String text, CharacterRange[] ranges) {
            // The shared StringFormat is cloned so that setting its flags and measurable ranges
            // does not change the static instance used everywhere.
            StringFormat strFormat = (StringFormat)StrFormat.Clone();
            strFormat.FormatFlags = StringFormatFlags.NoClip;
            strFormat.SetMeasurableCharacterRanges(ranges);

            Region[] size = new Region[ranges.Length];

            RectangleF layoutRect = new RectangleF(0, 0, 0x7fffffff, 0x7fffffff);

            size = ctx.Graphics.MeasureCharacterRanges(text, font, layoutRect, strFormat);

            return size;
        }

        public override void Paint(LayoutContext ctx) {
            // Optimization, skip element if outside clip region
            if (!ctx.IsVisible(posX, posY, width, height)) {
                return;
            }

            AppLog.Trace("elementma", "Paint() element at " + posY);

            for (int i = 0; i < this.lineLayouts.Count; i++) {
                LineLayout l = this.lineLayouts[i];

                // Length of line
                int length = l.Text.Length;
                if (length == 0) {
                    continue;
                }

                // Line indexes
                int lineBegin = l.TextIdx;
                // lineEnd is inclusive, like selEnd. For a line at TextIdx 10 with 4 characters,
                // the range is 10 to 13.
                int lineEnd = l.TextIdx + l.Text.Length - 1;

                // Determine how to draw this line
                int partOneLength = length;
                int partTwoLength = 0;
                int partThreeLength = 0;

                // Determine what parts of the line is highlighted, if any
                if (isSelected) {
                    if (this.selStart <= lineBegin && this.selEnd >= lineEnd) {
                        // All inside the selection
                        partOneLength = 0;
                        partTwoLength = length;
                        partThreeLength = 0;
                    }
                    else if (this.selStart >= lineBegin && this.selEnd <= lineEnd) {
                        // Selection start and stop
                        partOneLength = selStart - lineBegin;
                        partTwoLength = selEnd - selStart + 1;
                        partThreeLength = length - (selEnd - lineBegin + 1);
                    }
                    else if (this.selStart >= lineBegin && this.selStart <= lineEnd) {
                        // Stops when line stops
                        partOneLength = selStart - lineBegin;
                        partTwoLength = length - (selStart - lineBegin);
                        partThreeLength = 0;
                    }
                    else if (this.selEnd >= lineBegin && this.selEnd <= lineEnd) {
                        // Starts before line starts
                        partOneLength = 0;
                        partTwoLength = selEnd - lineBegin + 1;
                        partThreeLength = length - (selEnd - lineBegin + 1);
                    }
                }

                int x = l.PosX + ctx.OffX;
                int y = l.PosY + ctx.OffY + OffsetY;

                // The whole line is drawn in the normal colour first. The selected part is then
                // drawn over it, clipped to the selection's bounds plus 2 pixels on each side.
                bool needsBack = partOneLength > 0 || partThreeLength > 0;
                if (needsBack) {
                    // It is important to draw part1 and part3 as one to keep spacing consistent.
                    // There can be odd cases where letter X in "test" is rendered differently if
                    // we do:
                    //   e.Graphics.DrawString("te", ...);
                    //   e.Graphics.DrawString("st", ...);
                    // Instead of:
                    //   e.Graphics.DrawString("test", ...);

                    if (ColorBackNormal != Color.Transparent) {
                        ctx.Graphics.FillRectangle(ctx.GetBrush(ColorBackNormal), x, y, l.Width, l.Height);
                    }

                    Color textColor = ColorTextNormal;
                    if (mouseOver && ColorTextMouseOver != Color.Transparent) {
                        textColor = ColorTextMouseOver;
                    }

                    ctx.Graphics.DrawString(l.Text, this.font, ctx.GetBrush(textColor), x, y, StrFormat);
                }

                if (partTwoLength > 0) {
                    Region[] regions = null;
                    Region clipRegion = null;

                    CharacterRange[] ranges = new CharacterRange[] {
                        new CharacterRange(partOneLength, partTwoLength), 
                    };
                
                    // Measure .. this is not really nice but we need the region later on
                    regions = Measure(ctx, l.Text, ranges);

                    // Clip the inverted area
                    RectangleF bounds = regions[0].GetBounds(ctx.Graphics);
                    clipRegion = new Region(new RectangleF(
                        bounds.Left + x - 2, 
                        bounds.Top + y - 2, 
                        bounds.Width + 4, 
                        bounds.Height + 4));

                    // The clip replaces any clip already set, and ResetClip removes all clipping.
                    // A clip set by the caller is therefore not kept after this call.
                    ctx.Graphics.SetClip(clipRegion, CombineMode.Replace);

                    // Draw selected text
                    Color color = ctx.Focused ? ColorBackSelect : ColorBackSelectNoFocus;
                    ctx.Graphics.FillRectangle(ctx.GetBrush(color), x, y, l.Width, l.Height);
                    ctx.Graphics.DrawString(l.Text, this.font, ctx.GetBrush(ColorTextSelect), x, y, StrFormat);
            
                    // Restore clipping region
                    ctx.Graphics.ResetClip();

                    Dispose(regions);
                    clipRegion.Dispose();
                }
            }
        }

        /// <summary>
        /// The first and last rows are tested against their own span, because wrapped text can
        /// start partway through a row and end before its right edge. Rows in between use the whole
        /// bounding box.
        /// </summary>
        public override bool Contains(int x, int y) {
            if (lineLayouts.Count >= 1) {
                LineLayout first = lineLayouts[0];
                LineLayout last = lineLayouts[(lineLayouts.Count - 1)];
                if (y >= first.PosY && y <= first.PosY + first.Height) {
                    // Mouse is on first row
                    return (x >= first.PosX && x <= first.PosX + first.Width);
                }
                else if (y >= last.PosY && y <= last.PosY + last.Height) {
                    // Mouse is on last row
                    return (x >= last.PosX && x <= last.PosX + last.Width);
                }
            }

            if (x >= posX && y >= posY && x <= posX + width && y <= posY + height) {
                return true;
            }

            return false;
        }

        public override void MouseEnter(LayoutContext ctx, int x, int y) {
            if (ColorTextMouseOver != Color.Transparent) {
                mouseOver = true;
                this.Changed = true;
            }
        }

        /// <summary>
        /// The cursor is always reset when the mouse leaves, even when there is no mouse-over
        /// colour.
        /// </summary>
        public override void MouseLeave(LayoutContext ctx, int x, int y) {
            if (ColorTextMouseOver != Color.Transparent) {
                mouseOver = false;
                this.Changed = true;
            }
            ctx.Control.Cursor = Cursors.Default;
        }

        public override void MouseDoubleClick(LayoutContext ctx, int x, int y) {
            if (!CanSelectText) {
                return;
            }
            CharacterRange range = GetClickSelection(ctx, x, y);
            if (range.Length > 0) {
                ctx.Control.RemoveSelection();
                this.isSelected = true;
                this.selStart = range.First;
                this.selEnd = (range.First + range.Length - 1);
                this.Changed = true;
            }
            else {
                this.isSelected = false;
                this.Changed = true;
            }
        }

        public override void MouseClick(LayoutContext ctx, int x, int y) {
            if (CanSelectText) {
                ctx.Control.RemoveSelection();
            }
            if (Clicked != null) {
                Clicked(this.text, this.Param);
            }
        }

        public override void MouseMove(LayoutContext ctx, int x, int y, MouseButtons buttons) {
            if (IsOverText(x, y)) {
                ctx.Control.Cursor = this.Cursor;
            }
            else {
                ctx.Control.Cursor = Cursors.Default;
            }

            // If a move arrives without the left button held, the button was released outside this
            // element, so selecting stops.
            if (selecting) {
                if ((buttons & MouseButtons.Left) != 0) {
                    int currentCharPos = FindCharacterAprox(ctx, x, y);
                    // Clears the selection in every element before setting this one, so only one
                    // element holds a selection at a time.
                    ctx.Control.RemoveSelection();
                    selStart = Math.Min(currentCharPos, selectingStartIdx);
                    selEnd = Math.Max(currentCharPos, selectingStartIdx);
                    isSelected = !(selStart == selEnd);
                    if (isSelected) {
                        ExpandSelectionToWords();
                    }
                    Changed = true;
                }
                else {
                    selecting = false;
                }
            }
        }

        public override void MouseDown(LayoutContext ctx, int x, int y, MouseButtons buttons) {
            if (!selecting && ((buttons & MouseButtons.Left) != 0) && CanSelectText) {
                int charPos = FindCharacterAprox(ctx, x, y);
                if (charPos != -1) {
                    selecting = true;
                    selectingStartIdx = charPos;
                }
            }
        }

        public override void MouseUp(LayoutContext ctx, int x, int y, MouseButtons buttons) {
            selecting = false;
        }

        private int LineAt(int x, int y) {
            // Check which line @ (x,y) using simple iteration
            for (int i = 0; i < lineLayouts.Count; i++) {
                LineLayout l = this.lineLayouts[i];
                if (x >= l.PosX && y >= l.PosY && x <= l.PosX + l.Width && y <= l.PosY + l.Height) {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Splits on '\n' and keeps each line's start offset. Text ending in '\n' gives a final
        /// empty line, and empty text gives one empty line.
        /// </summary>
        private void SplitLines(String text) {
            List<String> subLines = new List<String>();
            List<Int32> subLinesIdx = new List<Int32>();
            int lineStart = 0;

            for (int i = 0; i < text.Length; i++) {
                char ch = text[i];

                if (ch == '\n') {
                    subLines.Add(text.Substring(lineStart, (i - lineStart)));
                    subLinesIdx.Add(lineStart);
                    lineStart = i + 1;
                }
            }

            subLines.Add(text.Substring(lineStart));
            subLinesIdx.Add(lineStart);

            textLines = subLines.ToArray();
            textLinesIdx = subLinesIdx.ToArray();
        }

        /// <summary>
        /// Every '\r' is removed, so all later indexes count only the text without it.
        /// </summary>
        private String CleanupText(String text) {
            if (text.IndexOf('\r') == -1) {
                return text; // Save some memory
            }

            // Strip \r as we cannot support it
            StringBuilder sb = new StringBuilder();
            foreach (char ch in text) {
                if (ch != '\r') {
                    sb.Append(ch);
                }
            }
            return sb.ToString();
        }

        private bool IsOverText(int x, int y) {
            return LineAt(x, y) != -1;
        }

        /// <summary>
        /// Falls back to the start or end of the row at height y. The LineSpacing slack covers the
        /// gap between rows. If nothing matches, the index of the last character of the text is
        /// returned.
        /// </summary>
        private int FindCharacterAprox(LayoutContext ctx, int x, int y) {
            int idx = FindCharacterAt(ctx, x, y);
            if (idx != -1) {
                return idx;
            }
            
            // We cannot find a character at position (x, y) but let's
            // still try to be nice and figure out if x indicates start or end 
            // of line. There's no such thing as "close enough".
            for (int i = 0; i < lineLayouts.Count; i++) {
                LineLayout l = this.lineLayouts[i];
                if (y >= l.PosY && y <= l.PosY + l.Height + LineSpacing) {
                    if (x <= l.PosX) {
                        return l.TextIdx;
                    }
                    else {
                        return (l.TextIdx + l.Text.Length);
                    }
                }
            }
            
            // Find nearest last char
            if (lineLayouts.Count == 0) {
                return 0;
            }
            else {
                // Bottom right corner
                return text.Length - 1;
            }
        }

        /// <summary>
        /// Measures the characters 10 at a time to keep the number of MeasureCharacterRanges calls
        /// down. Returns -1 when (x, y) is over no character.
        /// </summary>
        protected virtual int FindCharacterAt(LayoutContext ctx, int x, int y) {
            // Find the nearest char using brute force .. 
            for (int j = 0; j < lineLayouts.Count; j++) {
                LineLayout l = this.lineLayouts[j];
                if (x >= l.PosX && y >= l.PosY && x <= l.PosX + l.Width && y <= l.PosY + l.Height) {
                    const int MAX_CHARS = 10;

                    for (int i = 0; i < l.Text.Length; i += MAX_CHARS) {
                        int count = Math.Min(MAX_CHARS, l.Text.Length - i);
                        CharacterRange[] cr = new CharacterRange[count];
                        for (int n = 0; n < count; n++) {
                            cr[n] = new CharacterRange(i + n, 1);
                        }

                        // Measure this character ..
                        Region[] regions = Measure(ctx, l.Text, cr);
                        for (int n = 0; n < count; n++) {
                            Region r = regions[n];
                            RectangleF bounds1 = r.GetBounds(ctx.Graphics);

                            if (bounds1.Contains(x - l.PosX, y - l.PosY)) {
                                Dispose(regions);
                                return (i + n) + l.TextIdx;
                            }
                        }
                        Dispose(regions);
                    }
                }
            }
            return -1;
        }

        // Get the word range around the char at the (x,y) position
        private CharacterRange GetClickSelection(LayoutContext ctx, int x, int y) {
            int idx = FindCharacterAt(ctx, x, y);
            if (idx == -1) {
                return EmptyCharacterRange;
            }

            int firstIdx = idx;
            int lastIdx = idx;
            
            // Make sure we break on the correct end
            if (IsSelectionEnd(this.text, idx)) {
                bool breakOnNextSep = false;
                
                for (; firstIdx > 0; firstIdx--) {
                    if (IsSelectionEnd(this.text, firstIdx) && breakOnNextSep) {
                        firstIdx++;
                        break;
                    }
                    breakOnNextSep = true;
                }

                breakOnNextSep = false;
                for (; lastIdx < (this.text.Length - 1); lastIdx++) {
                    if (IsSelectionEnd(this.text, lastIdx) && breakOnNextSep) {
                        lastIdx--;
                        break;
                    }
                    breakOnNextSep = true;
                }
            }
            else {
                for (; firstIdx > 0; firstIdx--) {
                    if (IsSelectionEnd(this.text, firstIdx)) {
                        firstIdx++;
                        break;
                    }
                }

                for (; lastIdx < (this.text.Length - 1); lastIdx++) {
                    if (IsSelectionEnd(this.text, lastIdx)) {
                        lastIdx--;
                        break;
                    }
                }
            }
            return new CharacterRange(firstIdx, lastIdx - firstIdx + 1);
        }

        public override void Unselect() {
            this.isSelected = false;
        }

        // selStart and selEnd may be clamped to seperator
        private void ExpandSelectionToWords() {
            while (this.selStart > 0) {
                if (IsSelectionEnd(this.text, this.selStart)) {
                    this.selStart++;
                    break;
                }
                this.selStart--;
            }

            while (this.selEnd < (this.text.Length - 1)) {
                if (IsSelectionEnd(this.text, this.selEnd)) {
                    this.selEnd--;
                    break;
                }
                this.selEnd++;
            }
        }

        /// <summary>
        /// Any index outside the text counts as a boundary, so the scans for word edges end there.
        /// </summary>
        private static bool IsSelectionEnd(String str, int idx) {
            if (idx < 0 || idx >= str.Length) {
                return true;
            }
            return IsSelectionEnd(str[idx]);
        }

        private static bool IsSelectionEnd(char ch) {
            return Char.IsWhiteSpace(ch) || !Char.IsLetterOrDigit(ch);
        }

        /// <summary>
        /// GenericTypographic is a shared instance, so it is cloned before the flags are changed.
        /// Trailing spaces are measured so that selection widths include them.
        /// </summary>
        private static StringFormat InitStringFormat() {
            StringFormat strFormat = StringFormat.GenericTypographic;
            strFormat = (StringFormat)strFormat.Clone();
            strFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            return strFormat;
        }

        public override String GetSelectedText() {
            if (!isSelected) {
                return null;
            }
            // The indexes are clamped here because FindCharacterAprox can return text.Length,
            // which is one past the last character.
            selStart = Math.Max(selStart, 0);
            selEnd = Math.Min(selEnd, text.Length - 1);
            if (selStart > selEnd) {
                return null;
            }
            return text.Substring(selStart, selEnd - selStart + 1);
        }
    }
}
