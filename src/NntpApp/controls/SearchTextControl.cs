using System;
using System.Windows.Forms;
#if WXWIDGETS
using wx;
#endif
using System.Drawing;
using NntpApp.nntp;

namespace NntpApp.controls
{
#if WXWIDGETS
    public class SearchTextControl : System.Windows.Forms.Control
#else
    public class SearchTextControl : System.Windows.Forms.TextBox
#endif
    {
        public event EventHandler SearchTextChanged;

#if WXWIDGETS
        private wx.SearchCtrl WxWidgetsSearchCtrl { get { return WxWidgetsControl as wx.SearchCtrl; } }
        public int SelectionLength
        {
            get 
            {
                // Before the wx control exists, selection reads as 0 and writes are ignored.
                if( IsWxWidgetControlCreated )
                {
                    int Start, End;
                    WxWidgetsSearchCtrl.GetSelection(out Start, out End);
                    return End - Start;
                }
                return 0;
            }

            set
            {
                if( IsWxWidgetControlCreated )
                {
                    // Keeps the current start and sets the end to start plus the new length.
                    var Start = SelectionStart;
                    WxWidgetsSearchCtrl.SetSelection(Start, value + Start);
                }
            }
        }

        public int SelectionStart
        {
            get 
            {
                if( IsWxWidgetControlCreated )
                {
                    int Value, End;
                    WxWidgetsSearchCtrl.GetSelection(out Value, out End);
                    return Value;
                }
                return 0;
            }

            set
            {
                if( IsWxWidgetControlCreated )
                    WxWidgetsSearchCtrl.SetSelection(value, value + SelectionLength);
            }
        }

        public override string Text
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return WxWidgetsSearchCtrl == null ? InitialText : WxWidgetsSearchCtrl.Value; }
            [System.Diagnostics.DebuggerStepThrough]
            set { if (WxWidgetsSearchCtrl != null) WxWidgetsSearchCtrl.Value = value; else InitialText = value; }
        }
#endif

        public SearchTextControl()
            : base()
        {
        }

#if WXWIDGETS
        public void Select(int Start, int Length)
        {
            if (WxWidgetsSearchCtrl != null)
                WxWidgetsSearchCtrl.SetSelection(Start, Start + Length);
        }

        protected override void InitialCreateWxWidgetsControl()
        {
            // Height -1 lets wxWidgets choose the default height; only the width is taken from
            // InitialSize.
            WxWidgetsControl = new wx.SearchCtrl(WxParentContent, WxWidgetsId, InitialText, DefaultPosition, new Size( InitialSize.Width, -1), 0, DefaultValidator, InitialName);
        }

        protected override void InitialApplyEvents()
        {
            WxWidgetsControl.EVT_TEXT(WxWidgetsControl.ID, Handle_EVT_TEXT);
            WxWidgetsSearchCtrl.EVT_SEARCHCTRL_CANCEL_BTN(Handle_EVT_SEARCHCTRL_CANCEL_BTN);
        }

        void Handle_EVT_SEARCHCTRL_CANCEL_BTN(object sender, Event e)
        {
            // Clearing the text raises EVT_TEXT, which hides the cancel button and raises
            // SearchTextChanged.
            Text = string.Empty;
        }

        void Handle_EVT_TEXT(object sender, Event e)
        {
            // The cancel button is shown only while there is text to clear.
            WxWidgetsSearchCtrl.IsCancelButtonVisible = !string.IsNullOrEmpty(WxWidgetsSearchCtrl.Value);
            if( SearchTextChanged != null )
                SearchTextChanged(this, null);
        }
#else
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if( SearchTextChanged != null )
                SearchTextChanged(this, null);
        }
#endif
    } // end of class SearchTextControl
} // end of namespace NntpApp.controls
