using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace NntpApp.controls
{
    /// <summary>
    /// Borderless bitmap button with separate normal, pressed and disabled images.
    /// </summary>
    public class ImageButton : Control
    {
        public const string EventIdButtonClicked = "ButtonClicked";
        public event EventHandler ButtonClicked
        {
            // Handlers are registered through AddEvent, so the wx button event is hooked only once
            // someone subscribes.
#if WXWIDGETS
            add { AddEvent(EventIdButtonClicked, value); }
#else
            add { Events.AddHandler(EventIdButtonClicked, value); }
#endif
            remove { Events.RemoveHandler(EventIdButtonClicked, value); }
        }

        public Image ImageNormal { get; set; }
        /// <summary>
        /// ImageMouseOver, OffsetMouseOver and OffsetClick are not applied when the wx control is
        /// created.
        /// </summary>
        public Image ImageMouseOver { get; set; }
        public Image ImageClick { get; set; }
        public Image ImageDisabled { get; set; }

        public Point OffsetMouseOver { get; set; }
        public Point OffsetClick { get; set; }

        public bool IsEnabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        public bool IsActive
        { get; set; }

        public ImageButton()
        {
        }

#if WXWIDGETS
        protected override List<string> GetAllEvents()
        {
            var Events = base.GetAllEvents();
            Events.Add(EventIdButtonClicked);
            return (Events);
        }

        protected override void DoRegisterEvent(string EventType)
        {
            switch (EventType)
            {
                case EventIdButtonClicked: AddHandler_ButtonClicked(); break;
                default: base.DoRegisterEvent(EventType); break;
            }
        }

        protected override void InitialCreateWxWidgetsControl()
        {
            // Images must be set before the wx control is created; later changes to these
            // properties do not reach it.
            var Button = (wx.Button)new wx.BitmapButton(WxParentContent, WxWidgetsId, ImageHelper.ConvertToBitmap(ImageNormal), DefaultPosition, DefaultSize, (uint)wx.wxStyles.wxBORDER_NONE, null, InitialName);
            WxWidgetsControl = Button;
            if (ImageDisabled != null)
                Button.BitmapDisabled = ImageHelper.ConvertToBitmap(ImageDisabled);
            if (ImageClick != null)
                Button.BitmapPressed = ImageHelper.ConvertToBitmap(ImageClick);
        }

        void AddHandler_ButtonClicked()
        {
            WxWidgetsControl.EVT_BUTTON(WxWidgetsId, Handle_EVT_BUTTON);
        }
#else
        private bool mouseOver;
        private bool pressed;

        /// <summary>
        /// Draws the image for the current state (disabled, pressed, mouse over, normal), moved by
        /// the state's offset.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Image image = ImageNormal;
            Point offset = Point.Empty;
            if (!Enabled && ImageDisabled != null)
                image = ImageDisabled;
            else if (pressed && mouseOver)
            {
                image = ImageClick ?? ImageMouseOver ?? ImageNormal;
                offset = OffsetClick;
            }
            else if (mouseOver)
            {
                image = ImageMouseOver ?? ImageNormal;
                offset = OffsetMouseOver;
            }
            if (image != null)
                e.Graphics.DrawImage(image, offset.X, offset.Y, image.Width, image.Height);
            base.OnPaint(e);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            mouseOver = true;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            mouseOver = false;
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            pressed = true;
            Invalidate();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            pressed = false;
            Invalidate();
            base.OnMouseUp(e);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            OnButtonClick(EventArgs.Empty);
        }
#endif

        protected void OnButtonClick(EventArgs Args)
        {
            var Handler = (EventHandler)Events[EventIdButtonClicked];
            if (Handler != null)
                Handler(this, Args);
        }

#if WXWIDGETS
        void Handle_EVT_BUTTON(object sender, wx.Event e)
        {
            OnButtonClick(EventArgs.Empty);
        }
#endif
    } // end of ImageButton
}
