using System;
using System.Drawing;
using System.Windows.Forms;
#if WXWIDGETS
using wx;
#endif
using NntpApp.util;
using NntpApp.nntp;

namespace NntpApp.controls {

	/// <summary>
	/// Owner-drawn push button on a wx control. Subclasses draw it through DoPaintButton and
	/// DoPaintLabel, and this base class keeps the pressed state, the size and the derived text
	/// colors.
	/// </summary>
	public class PushButtonBase : PlaceholderButton {

		protected int labelWidth;
		/// <summary>
		/// pressed is true from left-down until left-up. pressedstate is true only while the
		/// pointer is also inside the bounds, so dragging off the button cancels the click.
		/// </summary>
		protected bool pressed = false;
		protected bool pressedstate = false;
		protected int horizMargin;
		protected int vertMargin;

		private System.Drawing.Image disabledBackgroundImage;

        protected int fontHeight;

        protected bool lastIsActive = true;

        protected Size calcedSize = new Size(0,0);
		protected Size lastSize = Size.Empty;

        protected System.Drawing.Pen borderPen = System.Drawing.Pens.White;
        protected System.Drawing.Pen dimmedBorderPen = System.Drawing.Pens.White;

        protected Color textColor = Color.Empty;
		protected Color dimmedTextColor = Color.Transparent;
		protected Color pressedTextColor = Color.Transparent;

        public PushButtonBase()
            : base() {
                // Lets the button repaint in the inactive look when its window loses activation.
                // OnPaint compares against lastIsActive to catch this.
#if WXWIDGETS
                this.WXReactToDeactivation = true;
#endif
		}

		public override string Text
		{
			get { return base.Text; }
			set
			{
				base.Text = value;
                // Every text change resizes the button, because the size is fixed to the label
                // extent.
                CalcSize();
			}
		}

#if WXWIDGETS
		public override bool Enabled
#else
		public new bool Enabled
#endif
		{
			get { return base.Enabled; }
			set
			{
                base.Enabled = value;
                // Recomputes the dimmed and pressed colors and repaints, so the disabled look
                // shows at once.
                UpdateButton();
            }
        }

        /// <summary>
        /// Measures the label with the wx font. Width is the label plus both horizontal margins
        /// with a floor of 80, and height is the font height plus both vertical margins. With a 30
        /// px label and margins of 10, the width is max(50, 80) = 80.
        /// </summary>
        public virtual Size DoCalcSize()
        {
            String s = Text;

            Size r;
            int descent = 0;


            // The extent comes from the native control, so the result follows the wx font, not the
            // WinForms font.
#if WXWIDGETS
            WindowDC dc = new WindowDC(WxWidgetsControl);
            dc.GetTextExtent(s, out labelWidth, out fontHeight);
#else
            Size extent = TextRenderer.MeasureText(s, Font);
            labelWidth = extent.Width;
            fontHeight = extent.Height;
#endif

            r = new Size(Math.Max(labelWidth + horizMargin * 2, 80), fontHeight + vertMargin * 2);
            return r;
        }

        /// <summary>
        /// Does nothing until the wx control can be used, so early Text sets before creation leave
        /// calcedSize unchanged. InitialSetProperties calls this again later.
        /// </summary>
        public void CalcSize()
		{
#if WXWIDGETS
            if (!CanWxWidgetsControlBeUsed) return;
#else
            if (!IsHandleCreated) return;
#endif

            calcedSize = DoCalcSize();

            // Setting both minimum and maximum pins the size, so layout and anchoring cannot
            // stretch the button.
            this.MinimumSize = calcedSize;
            this.MaximumSize = calcedSize;

#if WXWIDGETS
            WxWidgetsControl.Refresh();
#else
            Invalidate();
#endif
		}

#if WXWIDGETS
		protected override void AddHandler_Click()
		{
			// The click fires on mouse-up, not mouse-down, which the left-up handler below relies
			// on.
			generateClickOnMouseDown = false;
			base.AddHandler_Click();
		}

		protected override void InitialCreateWxWidgetsControl()
		{
			// The wx id is chosen by priority. Form accept or cancel comes first, then
			// DialogResult. A label of ok, cancel, yes or no overrides both, matched
			// case-insensitively against the WinForms texts or the English words.
			Form form = this.TopLevelControl as Form;
			if (form != null && form.AcceptButton == this)
			{
                this.WxWidgetsId = (int)wx.StdID.OK;
			}
			else if (form != null && form.CancelButton == this)
			{
                this.WxWidgetsId = (int)wx.StdID.CANCEL;
			}
			else
			{
				switch (DialogResult)
				{
                    case DialogResult.OK:
                        WxWidgetsId = (int)wx.StdID.OK;
						break;
                    case DialogResult.No:
                        WxWidgetsId = (int)wx.StdID.NO;
						break;
                    case DialogResult.Yes:
                        WxWidgetsId = (int)wx.StdID.YES;
						break;
					case DialogResult.Cancel:
                        WxWidgetsId = (int)wx.StdID.CANCEL;
						break;
					default:
						WxWidgetsId = WxWidgetsId;
						break;
				}
			}

			string textLower = InitialText.ToLower();
			if (textLower == System.Windows.Forms.Button.TextOk || textLower == "ok")
			{
				WxWidgetsId = (int)wx.StdID.OK;
			}
			else if (textLower == System.Windows.Forms.Button.TextCancel || textLower == "cancel")
			{
				WxWidgetsId = (int)wx.StdID.CANCEL;
			}
			else if (textLower == System.Windows.Forms.Button.TextYes || textLower == "yes")
			{
                WxWidgetsId = (int)wx.StdID.YES;
			}
            else if (textLower == System.Windows.Forms.Button.TextNo || textLower == "no")
			{
                WxWidgetsId = (int)wx.StdID.NO;
			}

			this.WxWidgetsControl = new wx.Control(WxParentContent, WxWidgetsId, System.Windows.Forms.Control.DefaultPosition, System.Windows.Forms.Control.DefaultSize, 0, InitialName);
            this.WxWidgetsControl.SetOverrideAcceptsFocusFromKbd(true, false);

            AddHandler_Paint();

            // Skip lets the default resize handling run as well, and CalcSize then pins the size
            // back to the label extent.
            WxWidgetsControl.Resized += delegate(object sender, wx.Event e)
            {
                e.Skip();
                CalcSize();
            };
            WxWidgetsControl.EVT_MOTION( delegate(object sender, wx.Event e) // MouseMove
            {
                var me = e as wx.MouseEvent;
                Point p = me.Position;
                if (pressed)
                {
                    // The bounds check is inclusive, so a pointer exactly on the right or bottom
                    // edge still counts as inside.
                    pressedstate = p.X >= 0 && p.Y >= 0 && this.Size.Width >= p.X && this.Size.Height >= p.Y;
                }
                UpdateButton();

                this.Refresh();
            });

            WxWidgetsControl.EVT_LEFT_DOWN( delegate(object sender, wx.Event e) // MouseDown
            {
                pressed = true;
                pressedstate = true;
                // Capture keeps motion and left-up events coming when the pointer leaves the
                // button, so releasing outside still resets pressed.
                this.WxWidgetsControl.CaptureMouse();
                UpdateButton();

                this.Refresh();
            });
            WxWidgetsControl.EVT_LEFT_UP( delegate(object sender, wx.Event e) // MouseUp
            {
                // Release only when this control holds the capture, because releasing without it
                // is an error in wx.
                if (CanWxWidgetsControlBeUsed && this.WxWidgetsControl.HasCapture())
                {
                    this.WxWidgetsControl.ReleaseMouse();
                }
                Refresh();
                // A click is raised only if the pointer was still inside at release.
                if(pressedstate)
                {
                    // emulate click event
                    CommandEvent eventButtonClick = new CommandEvent(Event.wxEVT_COMMAND_BUTTON_CLICKED, this.WxWidgetsControl.ID);
				    eventButtonClick.EventObject = this.WxWidgetsControl;
                    this.WxWidgetsControl.ProcessEvent(eventButtonClick);
                }

                // The flags are cleared after the click event is processed, so handlers that run
                // during the click still see the pressed state.
                pressed = false;
                pressedstate = false;

                UpdateButton();
            });

            UpdateButton();
		}

		protected override void InitialSetProperties()
		{
			base.InitialSetProperties();
            CalcSize();
		}
#else
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			CalcSize();
			UpdateButton();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			pressed = true;
			pressedstate = true;
			UpdateButton();
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (pressed)
			{
				pressedstate = ClientRectangle.Contains(e.Location);
				UpdateButton();
			}
			base.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			pressed = false;
			pressedstate = false;
			UpdateButton();
		}
#endif

		public virtual void DoPaintButton(PaintEventArgs args)
		{
		}

        public virtual void DoPaintLabel(PaintEventArgs args)
        {
        }

        protected override void OnPaint(PaintEventArgs args)
        {
#if WXWIDGETS
            bool active = WxIsActive && Enabled;
#else
            bool active = Enabled;
#endif

            if (lastIsActive != active)
            {
                lastIsActive = active;
                UpdateButton();
            }

            DoPaintButton(args);
            DoPaintLabel(args);
        }

		public virtual void UpdateButton()
		{
            // The pressed text color keeps hue and saturation but inverts lightness (L becomes 1 -
            // L). A text lightness of 0.2 becomes 0.8.
            Color dimmedColor = PlatformSpecificNntpApp.Instance.GetDimmedColor(textColor);
            XColor hslColor = XColor.FromArgb(textColor.R, textColor.G, textColor.B);
            double H, S, L;
            hslColor.ToHSL(out H, out S, out L);
            hslColor = XColor.FromHSL(H, S, 1 - L);

            pressedTextColor = GraphicsUtil.ColorFromXColor(hslColor);

            dimmedTextColor = dimmedColor;

            Refresh();
		}

	}
}
