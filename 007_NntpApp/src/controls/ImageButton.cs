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
            add { AddEvent(EventIdButtonClicked, value); }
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

        protected void OnButtonClick(EventArgs Args)
        {
            var Handler = (EventHandler)Events[EventIdButtonClicked];
            if (Handler != null)
                Handler(this, Args);
        }

        void Handle_EVT_BUTTON(object sender, wx.Event e)
        {
            OnButtonClick(EventArgs.Empty);
        }
    } // end of ImageButton
}
