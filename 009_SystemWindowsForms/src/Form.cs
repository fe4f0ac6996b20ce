/*
 * Wraps a wx top-level window behind a Windows Forms–style Form API. The window is a frame, a
 * dialog, or a placeholder for popup forms. Settings made before the window exists are kept in
 * Initial* fields. InitialCreateWxWidgetsControl reads them to choose the window kind, style bits,
 * size, position and maximize state, and CreateControl then raises Load and runs layout. Show and
 * ShowDialog create the window on demand, run OnBeforeShow customization and raise Shown on the
 * first show. Close and the native close event follow the same sequence: raise the cancellable
 * closing events, end or destroy the window, then raise Closed and FormClosed at most once. A
 * static list of all forms drives WXLayoutAllFormsIfNeeded, which runs deferred layouts for
 * visible forms.
 */
namespace System.Windows.Forms
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms.Customization;
    using NntpCore;
    using wx;

    public class Form : Control
    {
        /// <summary>
        /// Set by OnActivated; OnDeactivate clears it only when the deactivating form is the one
        /// recorded here.
        /// </summary>
        private static Form _activeForm = null;
        /// <summary>
        /// The constructor adds every form here and Dispose removes it; WXLayoutAllFormsIfNeeded
        /// walks this list.
        /// </summary>
        private static List<Form> Forms = new List<Form>();

        private MenuStrip _MenuStrip;
        private bool _autoScroll;
        private FormCloseMethod _formCloseMethod;
        private FormMaximizeMethod _formMaximizeMethod;
        private System.Drawing.Icon _icon;
        private DialogResult _dialogResult;
        private IButtonControl _acceptButton;
        private IButtonControl _cancelButton;
        /// <summary>
        /// Set by WXSetNeedsLayout; cleared by WXHandleNeedsLayout and by every Resize event
        /// through the handler added in the constructor.
        /// </summary>
        private bool _wxNeedsLayout;
        /// <summary>
        /// Used by InitialCreateWxWidgetsControl as the native parent for forms that have no
        /// ParentForm.
        /// </summary>
        private static Form _applicationMainWindow;
        private bool _maximizeBox;
        private bool _minimizeBox;
        private bool _showInTaskbar;
        private bool _controlBox;
        private FormStartPosition _startPosition;
        private bool _topMost;
        private FormWindowState _initialFormWindowState;
        private FormBorderStyle _initialFormBorderStyle;
        /// <summary>
        /// These ids are the keys for the base event store, are listed by GetAllEvents and select
        /// the native hook in DoRegisterEvent.
        /// </summary>
        public const string EventIdActivated = "Activated";
        public const string EventIdFormClosed = "FormClosed";
        public const string EventIdClosed = "Closed";
        public const string EventIdClosing = "Closing";
        public const string EventIdDeactivate = "Deactivate";
        public const string EventIdLoad = "Load";
        public const string EventIdShown = "Shown";
        public const string EVENT_FORMCLOSING = "FormClosing";

        /// <summary>
        /// Stays true until the first OnBeforeShow. Show reads it beforehand to decide whether to
        /// raise Shown and re-apply an initial maximize.
        /// </summary>
        private bool IsShownFirstTime = true;
        /// <summary>
        /// Guards the tail shared by Close and Handle_EVT_CLOSE, so Closed and FormClosed are
        /// raised once even when both paths run.
        /// </summary>
        private bool postCloseSent = false;
        /// <summary>
        /// Set on every Close call, including calls that are cancelled and calls made before the
        /// native window exists.
        /// </summary>
        public bool CloseCalled = false;

        /// <summary>
        /// When true, creation builds a DummyWindow with a root content pane, and Show displays
        /// that pane inside a one-item popup menu.
        /// </summary>
        public bool WXIsPopupWindow = false;
        /// <summary>
        /// Optional narrower root for the next deferred layout; WXSetNeedsLayout maintains it and
        /// WXHandleNeedsLayout consumes it.
        /// </summary>
        public Window WXFormLayoutTarget = null;

        public event EventHandler Activated
        {
            add
            {
                // DoRegisterEvent attaches one native EVT_ACTIVATE hook shared by Activated and
                // Deactivate.
                base.AddEvent(EventIdActivated, value);
            }
            remove
            {
                base.RemoveEvent(EventIdActivated, value);
            }
        }

        public event EventHandler Deactivate
        {
            add
            {
                base.AddEvent(EventIdDeactivate, value);
            }
            remove
            {
                base.RemoveEvent(EventIdDeactivate, value);
            }
        }

        public event EventHandler Closed
        {
            add
            {
                base.AddEvent(EventIdClosed, value);
            }
            remove
            {
                base.RemoveEvent(EventIdClosed, value);
            }
        }

        public event System.ComponentModel.CancelEventHandler Closing
        {
            add
            {
                // OnClosing passes the same FormClosingEventArgs to Closing and FormClosing
                // handlers, so Close and Handle_EVT_CLOSE see a Cancel set by either.
                base.AddEvent(EventIdClosing, value);
            }
            remove
            {
                base.RemoveEvent(EventIdClosing, value);
            }
        }

        public event FormClosedEventHandler FormClosed
        {
            add
            {
                base.AddEvent(EventIdFormClosed, value);
            }
            remove
            {
                base.RemoveEvent(EventIdFormClosed, value);
            }
        }

        public event EventHandler Load
        {
            add
            {
                base.AddEvent(EventIdLoad, value);
            }
            remove
            {
                base.RemoveEvent(EventIdLoad, value);
            }
        }

        public event EventHandler Shown
        {
            add
            {
                base.AddEvent(EventIdShown, value);
            }
            remove
            {
                base.RemoveEvent(EventIdShown, value);
            }
        }

        public event FormClosingEventHandler FormClosing
        {
            add
            {
                base.AddEvent(EVENT_FORMCLOSING, value);
            }
            remove
            {
                base.RemoveEvent(EVENT_FORMCLOSING, value);
            }
        }

        public Form()
        {
            // No native window exists yet, so the WindowState and FormBorderStyle setters only
            // store initial values that are read at creation.
            this.ControlBox = true;
            this.MaximizeBox = true;
            this.MinimizeBox = true;
            this.ShowInTaskbar = true;
            this.WindowState = FormWindowState.Normal;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.FormCloseMethod = System.Windows.Forms.FormCloseMethod.Destroy;
            this.FormMaximizeMethod = System.Windows.Forms.FormMaximizeMethod.Maximize;
            this.WxCanSetLocation = true;
            this.WxCanSetSize = true;
            this.RequiresParentLayout = false;
            Form.Forms.Add(this);
            // Any Resize clears the pending-layout flag, so a deferred layout requested before the
            // resize is skipped. WXFormLayoutTarget is left as it is.
            this.Resize += (a, b) =>
            {
                this.WXNeedsLayout = false;
            };
        }

        protected override void AddHandler_Move()
        {
            this.WxWidgetsControl.EVT_MOVE(new EventListener(this.Handle_EVT_MOVE));
        }

        private void Handle_EVT_MOVE(object sender, wx.Event e)
        {
            // Skipped lets wx continue its default handling of the move after OnMove runs.
            e.Skipped = true;
            this.OnMove(EventArgs.Empty);
        }

        private void AddHandler_Activate()
        {
            this.WxWidgetsControl.EVT_ACTIVATE(new EventListener(this.Handle_EVT_ACTIVATE));
        }

        private void AddHandler_Close()
        {
            this.WxWidgetsControl.EVT_CLOSE(new EventListener(this.Handle_EVT_CLOSE));
        }

        public void AddOwnedForm(Form form)
        {
        }

        public void BringToFront()
        {
            // Does nothing until the native window has been created.
            if (!(this.WxWidgetsControl == null))
            {
                this.WxWidgetsControl.Raise();
            }
        }

        protected void CenterToScreen()
        {
            if (!(this.WxWidgetsControl == null))
            {
                this.WxWidgetsControl.CentreOnScreen(wx.Orientation.wxBOTH);
            }
        }

        public void Close()
        {
            // When no native window exists, this flag is the only effect of the call.
            this.CloseCalled = true;
            if (this.WxWidgetsControl != null)
            {
                // The reason is CloseReason.None here; the native close path uses UserClosing. A
                // handler that sets Cancel stops the close before anything is torn down.
                FormClosingEventArgs args = new FormClosingEventArgs(CloseReason.None, false);
                this.OnClosing(args);
                if (args.Cancel)
                {
                    return;
                }

                // trackingMenu is non-null only while Show is inside PopupMenu for a popup form,
                // so this dismisses that menu.
                if (this.WXIsPopupWindow)
                {
                    if (trackingMenu != null)
                    {
                        WxWidgetsControl.ClosePopupMenu(trackingMenu);

                    }
                }

                // Mouse capture held by any window inside this top-level window is released before
                // the window is destroyed.
                Window capture = Window.GetCapture();

                if (capture != null && capture.TopLevelParent == this.WxWidgetsControl)
                {
                    capture.ReleaseMouse();
                }

                Dialog dialog = this.WxWidgetsDialog;
                if (dialog != null)
                {
                    if (dialog.Modal)
                    {
                        // Ending modally with Cancel makes ShowModal in ShowDialog return;
                        // ShowDialog maps that to DialogResult.Cancel only if no handler has
                        // already set DialogResult.
                        dialog.EndModal((int)wx.StandardID.Cancel);
                    }
                    else
                    {
                        dialog.Destroy();
                    }
                }
                else if (this.WxWidgetsFrame != null)
                {
                    // Leaving full screen first restores the normal display mode for forms
                    // maximized with FormMaximizeMethod.FullScreen.
                    this.WxWidgetsFrame.ShowFullScreen(false);
                    this.WxWidgetsFrame.Destroy();
                }
                // This flag is shared with Handle_EVT_CLOSE, so the closed events fire once even
                // if the native close event also arrives.
                if (!this.postCloseSent)
                {
                    this.postCloseSent = true;
                    this.OnClosed(EventArgs.Empty);
                    this.OnFormClosed(new FormClosedEventArgs(CloseReason.None));
                }
            }
        }

        public bool AutoScroll
        {
            get
            {
                return _autoScroll;
            }
            set
            {
                _autoScroll = value;
            }
        }

        public static Form ActiveForm
        {
            get
            {
                return Form._activeForm;
            }
        }

        public bool WxIsActive
        {
            get
            {
                return Form._activeForm == this;
            }
        }

        public override string Text
        {
            [DebuggerStepThrough]
            get
            {
                // Before the native window is usable, the title comes from InitialText, which in
                // developer mode is the type name.
                if (CanWxWidgetsControlBeUsed)
                {
                    return this.WxWidgetsControl.Title;
                }
                else
                {
                    return InitialText;
                }
            }
            [DebuggerStepThrough]
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }
                // Writes are skipped when the string's hash equals the last stored hash. For
                // example, setting "Inbox" twice writes the title once. A null value is first
                // turned into an empty string.
                int newHash = value.GetHashCode();
                if (textHash != newHash)
                {
                    textHash = newHash;
                    if (this.CanWxWidgetsControlBeUsed)
                    {
                        this.WxWidgetsControl.Title = value;
                    }
                    else
                    {
                        this.InitialText = value;

                    }
                }
            }
        }

        public wx.Frame WxWidgetsFrame
        {
            get
            {
                // The as-casts in these three accessors yield null when the native window is not
                // of that wx type or has not been created.
                return this.WxWidgetsControl as wx.Frame;
            }
        }

        public wx.Dialog WxWidgetsDialog
        {
            get
            {
                return this.WxWidgetsControl as wx.Dialog;
            }
        }

        public wx.TopLevelWindow WxWidgetsTopLevelWindow
        {
            get
            {
                return this.WxWidgetsControl as wx.TopLevelWindow;
            }
        }

        public FormCloseMethod FormCloseMethod
        {
            get
            {
                return this._formCloseMethod;
            }
            set
            {
                this._formCloseMethod = value;
            }
        }

        public FormMaximizeMethod FormMaximizeMethod
        {
            get
            {
                return this._formMaximizeMethod;
            }
            set
            {
                this._formMaximizeMethod = value;
            }
        }

        public System.Drawing.Icon Icon
        {
            get
            {
                return this._icon;
            }
            set
            {
                this._icon = value;
            }
        }

        public DialogResult DialogResult
        {
            get
            {
                return this._dialogResult;
            }
            set
            {
                this._dialogResult = value;
            }
        }

        public IButtonControl AcceptButton
        {
            get
            {
                return this._acceptButton;
            }
            set
            {
                this._acceptButton = value;
            }
        }

        public IButtonControl CancelButton
        {
            get
            {
                return this._cancelButton;
            }
            set
            {
                this._cancelButton = value;
            }
        }

        private bool WXNeedsLayout
        {
            get
            {
                return this._wxNeedsLayout;
            }
            set
            {
                this._wxNeedsLayout = value;
            }
        }

        /// <summary>
        /// The default (0,0) counts as empty, so WXApplyRatio applies no aspect constraint.
        /// </summary>
        private Size _wxRatio = new Size(0, 0);

        public Size WXRatio
        {
            get { return _wxRatio; }
            set
            {
                _wxRatio = value;
                // Applied at once if the native window exists, and again when it is created.
                if (this.WxWidgetsTopLevelWindow != null)
                {
                    WXApplyRatio();
                }
            }
        }

        public FormWindowState WindowState
        {
            get
            {
                if (CanWxWidgetsControlBeUsed)
                {
                    // Full screen reports as Maximized and is checked before Iconized, so it wins
                    // if both hold.
                    if (this.WxWidgetsTopLevelWindow.IsFullScreen
                        || this.WxWidgetsTopLevelWindow.Maximized
                        )
                    {
                        return FormWindowState.Maximized;
                    }
                    if (this.WxWidgetsTopLevelWindow.Iconized)
                    {
                        return FormWindowState.Minimized;
                    }
                    return FormWindowState.Normal;
                }
                else
                {
                    return this.InitialFormWindowState;
                }
            }
            set
            {
                // Maximized follows FormMaximizeMethod. Normal undoes full screen, then maximize,
                // then iconize, but only the states currently set.
                if (this.CanWxWidgetsControlBeUsed)
                {
                    switch (value)
                    {
                        case FormWindowState.Maximized:
                            switch (this.FormMaximizeMethod)
                            {
                                case System.Windows.Forms.FormMaximizeMethod.Maximize:
                                    this.WxWidgetsTopLevelWindow.Maximized = true;
                                    break;
                                case System.Windows.Forms.FormMaximizeMethod.FullScreen:
                                    this.WxWidgetsTopLevelWindow.ShowFullScreen(true, wx.FullscreenStyle.wxFULLSCREEN_ALL);
                                    break;
                            }
                            break;
                        case FormWindowState.Minimized:
                            this.WxWidgetsTopLevelWindow.Iconized = true;
                            break;
                        case FormWindowState.Normal:
                            if (this.WxWidgetsTopLevelWindow.IsFullScreen)
                            {
                                this.WxWidgetsTopLevelWindow.ShowFullScreen(false, wx.FullscreenStyle.wxFULLSCREEN_ALL);
                            }
                            if (this.WxWidgetsTopLevelWindow.Maximized)
                            {
                                this.WxWidgetsTopLevelWindow.Maximized = false;
                            }
                            if (this.WxWidgetsTopLevelWindow.Iconized)
                            {
                                this.WxWidgetsTopLevelWindow.Iconized = false;
                            }
                            break;
                    }
                }
                // Always recorded, even when applied to a live window.
                // InitialCreateWxWidgetsControl and Show's first-show check read this value.
                this.InitialFormWindowState = value;
            }
        }

        public FormBorderStyle FormBorderStyle
        {
            get
            {
                // Only stored. GetWindowStyle and InitialCreateWxWidgetsControl read it at
                // creation, so changes made afterwards do not restyle an existing window.
                return this.InitialFormBorderStyle;
            }
            set
            {
                if (this.InitialFormBorderStyle == value)
                {
                    return;
                }
                this.InitialFormBorderStyle = value;
            }
        }

        public static Form ApplicationMainWindow
        {
            get { return _applicationMainWindow; }
            set { _applicationMainWindow = value; }
        }

        public override bool Visible
        {
            get
            {
                // Reports false until a native window exists, whatever base.Visible holds.
                return this.WxWidgetsControl != null
                    ? base.Visible
                    : false;
            }
            set
            {
                base.Visible = value;
            }
        }

        #region Protected Properties

        protected override string InitialText
        {
            get
            {
                // With wx developer features on, an untitled form shows its type name.
                if (wx.SystemOptions.DeveloperFeaturesEnabled())
                {
                    return this.GetType().ToString();
                }
                return base.InitialText;
            }
        }

        protected bool MaximizeBox
        {
            get
            {
                return _maximizeBox;
            }
            set
            {
                _maximizeBox = value;
            }
        }

        protected bool MinimizeBox
        {
            get
            {
                return _minimizeBox;
            }
            set
            {
                _minimizeBox = value;
            }
        }

        protected bool ShowInTaskbar
        {
            get
            {
                return _showInTaskbar;
            }
            set
            {
                _showInTaskbar = value;
            }
        }

        protected bool ControlBox
        {
            get
            {
                return _controlBox;
            }
            set
            {
                _controlBox = value;
            }
        }

        public FormStartPosition StartPosition
        {
            get
            {
                return _startPosition;
            }
            set
            {
                _startPosition = value;
            }
        }

        protected MenuStrip MainMenuStrip
        {
            get
            {
                return this._MenuStrip;
            }
            set
            {
                this._MenuStrip = value;
                // Assigning a strip also parents it to this form; the value is dereferenced, so it
                // must be non-null.
                this._MenuStrip.Parent = this;
            }
        }

        protected bool TopMost
        {
            get
            {
                return _topMost;
            }
            set
            {
                _topMost = value;
            }
        }

        #endregion

        #region Private Properties

        private FormWindowState InitialFormWindowState
        {
            get
            {
                return _initialFormWindowState;
            }
            set
            {
                _initialFormWindowState = value;
            }
        }

        private FormBorderStyle InitialFormBorderStyle
        {
            get
            {
                return _initialFormBorderStyle;
            }
            set
            {
                _initialFormBorderStyle = value;
            }
        }

        #endregion

        #region Protected Methods

        protected override List<string> GetAllEvents()
        {
            // Adds the form's eight event ids to the base list.
            List<string> Result = base.GetAllEvents();

            Result.Add(EventIdActivated);
            Result.Add(EventIdFormClosed);
            Result.Add(EventIdClosed);
            Result.Add(EventIdClosing);
            Result.Add(EventIdDeactivate);
            Result.Add(EventIdLoad);
            Result.Add(EventIdShown);
            Result.Add(Form.EVENT_FORMCLOSING);
            return Result;
        }

        public virtual DialogResult ShowDialog(Control Window)
        {
            // The first call forces FixedDialog so that creation builds a wx.Dialog. The owner's
            // top-level control is cast to Form to become the native parent.
            if (!IsWxWidgetControlCreated)
            {
                this.FormBorderStyle = FormBorderStyle.FixedDialog;
                ParentForm = Window == null ? null : (Form)Window.TopLevelControl;
                CreateControl();
            }

            // If the form was already created as a frame, this is null and the method returns None
            // without showing anything.
            Dialog dialog = this.WxWidgetsDialog;
            this.DialogResult = DialogResult.None;
            if (dialog != null)
            {
                // Show runs OnBeforeShow and raises Shown on the first show before the modal loop
                // starts.
                Show(Window);

                int ModalResult = dialog.ShowModal();

                // A DialogResult set by a handler during the modal loop wins over the wx return
                // code. For example, a handler sets Yes and then Close ends the dialog with
                // Cancel: the result is Yes. Return codes other than these four leave None.
                if (this.DialogResult == DialogResult.None)
                {
                    if (ModalResult == (int)wx.StandardID.OK)
                    {
                        this.DialogResult = DialogResult.OK;
                    }
                    else if (ModalResult == (int)wx.StandardID.Yes)
                    {
                        this.DialogResult = DialogResult.Yes;
                    }
                    else if (ModalResult == (int)wx.StandardID.No)
                    {
                        this.DialogResult = DialogResult.No;
                    }
                    else if (ModalResult == (int)wx.StandardID.Cancel)
                    {
                        this.DialogResult = DialogResult.Cancel;
                    }
                }
            }

            return this.DialogResult;
        }

        public DialogResult ShowDialog()
        {
            return ShowDialog((Control)null);
        }

        public void OnBeforeShow()
        {
            // Passes the first-show flag to the customization object only if it implements
            // IBeforeShowForm; the flag is cleared either way.
            IBeforeShowForm Form = this.Customization as IBeforeShowForm;
            if (Form != null)
            {
                Form.BeforeShowForm(this, this.IsShownFirstTime);
            }
            IsShownFirstTime = false;
        }

        /// <summary>
        /// Calculate the best size more regular than the request of wxWindow	
        /// </summary>
        public void Fit()
        {
            // The best size is raised to at least the min size. If width/height exceeds 2 and
            // width exceeds 300, the width becomes sqrt(2·area), floored at 300, and the sizer is
            // laid out at that width. For example, 1200x200 gives r=6, area 240000 and w≈692. The
            // new size is then the sizer's minimum plus the frame border.
            double MaxRatio = 2;	// 16x10=1.6, 4x3=1.33
            double MinWidth = 300;

            Size s = this.WxWidgetsControl.BestSize;
            Size MinSize = this.WxWidgetsControl.MinSize;

            s.Width = Math.Max(s.Width, MinSize.Width);
            s.Height = Math.Max(s.Height, MinSize.Height);

            double r = (double)s.Width / (double)s.Height;
            if (r > MaxRatio && s.Width > MinWidth)
            {
                double Area = s.Width * s.Height;
                double w = Math.Sqrt(MaxRatio * Area);
                // too small change could cause painting error ...
                w = Math.Max(MinWidth, w);
                Sizer sizer = this.WxWidgetsControl.Sizer;
                // The result is taken from CalcMin after this layout at the chosen width, so only
                // the width shapes it.
                sizer.SetDimension(0, 0, (int)w, 100);
                sizer.Layout();
                s = sizer.CalcMin();
                // Outer size minus client size gives the frame decoration; negative parts are
                // clamped to 0.
                Size BorderSize = Size - ClientSize;
                s.Width += Math.Max(0, BorderSize.Width);
                s.Height += Math.Max(0, BorderSize.Height);
            }
            this.WxWidgetsControl.Size = s;
        }

        /// <summary>
        /// Non-null only while a popup form's menu is open in Show; Close uses it to dismiss the
        /// menu.
        /// </summary>
        wx.Menu trackingMenu = null;

        public override void Show(Control OpeningParent)
        {
            // Without a running application nothing is created, shown or raised.
            if (!Application.IsApplicationRunning)
            {
                return;
            }

            ParentForm = OpeningParent == null ? null : (Form)OpeningParent.TopLevelControl;

            if (!this.CanWxWidgetsControlBeUsed)
            {
                this.CreateControl();
            }

            // Captured before OnBeforeShow clears the flag; the rest of Show uses this copy.
            bool isFirstTime = IsShownFirstTime;
            this.OnBeforeShow();
                    
            if (WXIsPopupWindow)
            {
                 // The root content pane is hosted as the custom window of a single dummy menu
                 // item and sized to its best size, with its children made visible.
                 trackingMenu = new wx.Menu("");
                wx.MenuItem item = new wx.MenuItem(trackingMenu, -1, "dummy");
                Window w = this.WxWidgetsTopLevelWindow.RootContentPane;
                item.CustomWindow = w;
                trackingMenu.Append(item);
                WxWidgetsControl.Visible = true;
                w.Size = w.BestSize;
                w.Visible = true;
                foreach (Window c in w.Children)
                {
                    c.Visible = true;
                }
                w.Layout();

                if (OpeningParent != null)
                {
                    // PopupMenu does not return until the menu is dismissed. With a null
                    // OpeningParent the menu is built and disposed without being shown.
                    OpeningParent.WxWidgetsControl.PopupMenu(trackingMenu);
                }

                this.trackingMenu.Dispose();
                trackingMenu = null;
                // Popup forms return here, so Shown is never raised for them.
                return;
            }
            else
            {
                this.WxWidgetsControl.Show();
                // On the first show, a form meant to start maximized is maximized again if the
                // window did not stay maximized after creation and Show.
                if (isFirstTime
                    && this.InitialFormWindowState == FormWindowState.Maximized
                    && this.WindowState != this.InitialFormWindowState)
                {
                    NntpApp.nntp.AppLog.Trace("form", "initially maximizing");
                    switch (this.FormMaximizeMethod)
                    {
                        case System.Windows.Forms.FormMaximizeMethod.Maximize:
                            this.WxWidgetsTopLevelWindow.Maximized = true;
                            break;
                        case System.Windows.Forms.FormMaximizeMethod.FullScreen:
                            this.WxWidgetsTopLevelWindow.ShowFullScreen(true, wx.FullscreenStyle.wxFULLSCREEN_ALL);
                            break;
                    }
                }
            }

            // Shown fires only on the first non-popup show.
            if (isFirstTime)
            {
                this.OnShown(EventArgs.Empty);
            }
        }

        protected virtual void OnShown(EventArgs e)
        {
            EventHandler Handler = (EventHandler)this.Events[EventIdShown];
            if (Handler != null) Handler(this, e);
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            // Hides the form and leaves the static list, then clears the native reference of every
            // descendant before base.Dispose runs. The form's own reference is not cleared here.
            this.Hide();
            Form.Forms.Remove(this);

            for (int i = 0; i < Controls.Count; i++)
			{
                RemoveWxWidgetsControls(Controls[i]);
			}

            base.Dispose(disposing);
        }

        private void RemoveWxWidgetsControls(Control Control)
        {
            // Recurses depth-first through all nested child controls.
            Control.WxWidgetsControl = null;
            for (int i = 0; i < Control.Controls.Count; i++)
			{
			    RemoveWxWidgetsControls(Control.Controls[i]);
			}
        }

        public override void CreateControl()
        {
            // Runs only once; Load is raised only if base creation actually produced the native
            // window.
            if (!this.IsWxWidgetControlCreated)
            {
                base.CreateControl();
                if (this.IsWxWidgetControlCreated)
                {
                    this.OnLoad(EventArgs.Empty);
				}

                // One layout pass runs right after creation, followed by the managed OnLayout.
                this.WxWidgetsControl.Layout();
                this.OnLayout(EventArgs.Empty);
            }
        }

        protected override void InitialCreateWxWidgetsControl()
        {
            // The kind of window is decided once, at creation, from the stored border style and
            // the popup flag.
            bool IsDialog = this.InitialFormBorderStyle == FormBorderStyle.FixedDialog;
            uint WindowStyle = GetWindowStyle();
            if (wx.SystemOptions.DeveloperFeaturesEnabled())
            {
                 // Developer mode makes every form resizable.
                 WindowStyle |= (uint)wx.WindowStyle.ResizeBorder;
            }

            // Native parent: the ParentForm's window if set, otherwise the application main
            // window's, otherwise none.
            wx.Window ParentWindow = this.ParentForm != null ? this.ParentForm.WxWidgetsControl : null;
            if (ParentWindow == null && Form.ApplicationMainWindow != null)
            {
                ParentWindow = Form.ApplicationMainWindow.WxWidgetsControl;
            }

            
            if (this.WXIsPopupWindow)
            {
                this.WxWidgetsControl = new wx.DummyWindow();
            }
            else if (IsDialog)
            {
                this.WxWidgetsControl = new wx.Dialog(
                    ParentWindow,
                    this.WxWidgetsId,
                    this.InitialText,
                    Control.DefaultPosition,
                    this.InitialSize,
                    WindowStyle,
                    this.InitialName
                    );
            }
            else
            {
                this.WxWidgetsControl = new wx.Frame(
                    ParentWindow,
                    this.WxWidgetsId,
                    this.InitialText,
                    Control.DefaultPosition,
                    this.InitialSize,
                    WindowStyle,
                    this.InitialName
                    );
            }

            if (this.WXIsPopupWindow)
            {
                this.WxWidgetsTopLevelWindow.CreateRootContentPane();
            }

            // Applies any aspect ratio set before creation; WXRatio's setter covers later changes.
            this.WXApplyRatio();

            // DefaultSize means unset. A client size takes priority over an outer size when both
            // are given.
            if (this.InitialClientSize != Control.DefaultSize)
            {
                this.WxWidgetsControl.ClientSize = this.InitialClientSize;
            }
            else if (this.InitialSize != Control.DefaultSize)
            {
                this.WxWidgetsControl.Size = this.InitialSize;
            }

            if (this.StartPosition == FormStartPosition.CenterParent)
            {
                this.WxWidgetsControl.CentreOnParent();
            }
            else if (this.StartPosition == FormStartPosition.CenterScreen)
            {
                this.WxWidgetsControl.CentreOnScreen();
            }
            else if (this.StartPosition == FormStartPosition.Manual && this.WxCanSetLocation)
            {
                this.WxWidgetsControl.Position = this.InitialLocation;
            }

            // Runs after sizing and positioning, so it can shrink or re-centre a window that falls
            // partly off all displays.
            this.WxAssureOnScreen();

            this.WxWidgetsTopLevelWindow.RootContentPane.Sizer = new wx.BoxSizer(wx.Orientation.wxVERTICAL);

            // Popup forms skip the initial maximize and the activation registration.
            if (WXIsPopupWindow)
            {
                return;
            }

            if (this.InitialFormWindowState == FormWindowState.Maximized)
            {
                NntpApp.nntp.AppLog.Trace("form", "initially maximizing");
                switch (this.FormMaximizeMethod)
                {
                    case System.Windows.Forms.FormMaximizeMethod.Maximize:
                        this.WxWidgetsTopLevelWindow.Maximized = true;
                        break;
                    case System.Windows.Forms.FormMaximizeMethod.FullScreen:
                        this.WxWidgetsTopLevelWindow.ShowFullScreen(true, wx.FullscreenStyle.wxFULLSCREEN_ALL);
                        break;
                }
            }

            // Every non-popup form registers Activated, so the activation hook from
            // DoRegisterEvent, which keeps ActiveForm current, does not depend on a user handler.
            this.RegisterEvent(EventIdActivated);
        }

        private void WXApplyRatio()
        {
            // A non-empty ratio fixes the first item of the top-level sizer to that width:height
            // ratio with no stretch proportion. This assumes that sizer exists and has an item.
            if (!this.WXRatio.IsEmpty)
            {
                SizerItem item = this.WxWidgetsTopLevelWindow.Sizer.GetItem((uint)0);
                item.SetRatio(this.WXRatio);
                item.Proportion = 0;
                item.Flag |= (int)SizerFlag.wxSHAPED;
            }
        }

        /// <summary>
        /// Should be called everytime just before the application has to wait for new messages/update the screen ..
        /// </summary>
        public static void WXLayoutAllFormsIfNeeded()
        {
            // Forms whose native window is unusable or hidden are skipped; their pending layouts
            // stay pending.
            foreach (Form form in Form.Forms)
            {
                if (form.CanWxWidgetsControlBeUsed && form.Visible)
                {
                    form.WXHandleNeedsLayout();
                }
            }
        }

        public void WXSetNeedsLayout(Window layoutRoot)
        {
            // Pending requests are merged. The first request after a handled layout records its
            // root; a later request with a different root drops the target so the whole window is
            // laid out. For example, A then A lays out A, and A then B lays out the form. A
            // pending whole-form layout is never narrowed.
            if (this.WXFormLayoutTarget != null)
            {
                if (this.WXFormLayoutTarget != layoutRoot)
                {
                    this.WXFormLayoutTarget = null;
                }
            }
            else if (!this.WXNeedsLayout)
            {
                this.WXFormLayoutTarget = layoutRoot;
            }
            this.WXNeedsLayout = true;
        }

        public void WXHandleNeedsLayout()
        {
            if (this.WXNeedsLayout)
            {
                // The flag and target are cleared before Layout, so a request made during the
                // layout is kept for the next pass.
                this.WXNeedsLayout = false;
                Window Target = this.WXFormLayoutTarget != null ? this.WXFormLayoutTarget : this.WxWidgetsControl;
                this.WXFormLayoutTarget = null;
                Target.Layout();
            }
        }


        protected override bool ProcessDialogKey(Keys keyData)
        {
            Control Control = null;
            bool Result = false;

            // Escape maps to CancelButton and Enter to AcceptButton. Any other key, or a button
            // that is not a Control, falls through to the base.
            switch (keyData)
            {
                case Keys.Escape:
                    Control = this.CancelButton as Control;
                    break;

                case Keys.Enter:
                    Control = this.AcceptButton as Control;
                    break;
            }

            if (Control != null)
            {
                Result = true;

                Window Window = Control.WxWidgetsControl;
                // Clicks the button by sending a button-clicked command event with the button's id
                // to its own native window. The key is consumed even if no handler reacts.
                CommandEvent Event = new CommandEvent(wx.Event.wxEVT_COMMAND_BUTTON_CLICKED, Window.ID);
                Event.EventObject = Window;

                Window.ProcessWindowEvent(Event);
            }
            if (Result)
            {
                return Result;
            }

            return base.ProcessDialogKey(keyData);
        }

        protected override void InitialCreateChildControls()
        {
            // Once the child controls exist, the accept button's native wx.Button is marked as the
            // window's default button.
            base.InitialCreateChildControls();
            if (this.AcceptButton != null)
            {
                wx.Button Button = (this.AcceptButton as Control).WxWidgetsControl as wx.Button;
                if (Button != null)
                {
                    Button.SetDefault();
                }
            }
        }
        
        private uint GetWindowStyle()
        {
            // Style bits are only ORed in, so a later flag never removes an earlier one. Sizable
            // adds the min and max boxes regardless of MaximizeBox and MinimizeBox, and ControlBox
            // false cannot remove a system menu added by the border style.
            uint Result = 0;
            if (this.MaximizeBox)
            {
                // == Control has Maximize Button
                Result |= (uint)WindowStyle.MaximizeBox;
            }
            if (this.MinimizeBox)
            {
                // == Control has Minimize Button
                Result |= (uint)WindowStyle.MinimizeBox;
            }

            switch (this.InitialFormBorderStyle)
            {
                case FormBorderStyle.None:
                    Result |= (uint)WindowStyle.PopupWindow;
                    break;
                case FormBorderStyle.FixedSingle:
                    // == Control can not changed its size
                    Result |= (uint)WindowStyle.CloseBox;
                    break;
                case FormBorderStyle.Fixed3D:
                    Result |= (uint)WindowStyle.CloseBox;
                    break;
                case FormBorderStyle.FixedDialog:
                    // == Is a Dialog
                    Result |= (uint)WindowStyle.Caption | (uint)WindowStyle.SystemMenu | (uint)WindowStyle.CloseBox;
                    // A dialog with a CancelButton gets no close box.
                    if (this.CancelButton != null)
                    {
                        Result &= ~(uint)WindowStyle.CloseBox;
                    }
                    break;
                case FormBorderStyle.Sizable:
                    Result |= (uint)WindowStyle.Caption | (uint)WindowStyle.ClipChildren | (uint)WindowStyle.CloseBox | (uint)WindowStyle.SystemMenu
                        | (uint)WindowStyle.MinimizeBox | (uint)WindowStyle.MaximizeBox | (uint)WindowStyle.ResizeBorder;
                    break;
                case FormBorderStyle.FixedToolWindow:
                    Result |= (uint)WindowStyle.Caption | (uint)WindowStyle.ClipChildren | (uint)WindowStyle.CloseBox | (uint)WindowStyle.FrameToolWindow;
                    break;
                case FormBorderStyle.SizableToolWindow:
                    Result |= (uint)WindowStyle.Caption | (uint)WindowStyle.ClipChildren | (uint)WindowStyle.CloseBox | (uint)WindowStyle.FrameToolWindow | (uint)WindowStyle.ResizeBorder;
                    break;
            }

            if (this.ControlBox)
            {
                // == Has System Menu
                Result |= (uint)WindowStyle.SystemMenu;
            }

            if (!this.ShowInTaskbar)
            {
                Result |= (uint)WindowStyle.FRAME_NO_TASKBAR;
            }

            if (this.TopMost)
            {
                Result |= (uint)WindowStyle.StayOnTop;
            }

            return Result;
        }

        protected override void DoRegisterEvent(string EventType)
        {
            // Already registered ids return at once. Activated and Deactivate share one native
            // hook, and the four closing and closed ids share another. Each hook is attached only
            // when no id of its group is registered yet.
            if (RegisteredEvents.ContainsKey(EventType))
            {
                return;
            }

            switch (EventType)
            {
                case EventIdActivated:
                case EventIdDeactivate:
                    if (!RegisteredEvents.ContainsKey(EventIdActivated) && !RegisteredEvents.ContainsKey(EventIdDeactivate))
                    {
                        AddHandler_Activate();
                    }
                    break;

                case EventIdClosed:
                case EventIdClosing:
                case EventIdFormClosed:
                case EVENT_FORMCLOSING:
                    if (!RegisteredEvents.ContainsKey(EventIdClosed)
                        && !RegisteredEvents.ContainsKey(EventIdClosing)
                        && !RegisteredEvents.ContainsKey(Form.EVENT_FORMCLOSING)
                        && !RegisteredEvents.ContainsKey(EventIdFormClosed)
                        )
                    {
                        AddHandler_Close();
                    }
                    break;

                // Load is raised from CreateControl and Shown from Show, so neither needs a native
                // hook.
                case EventIdLoad:
                    // Calling CreateControl is a short cut to call this event when it was not already raised ...
                    break;

                case EventIdShown:
                    break;

                default:
                    base.DoRegisterEvent(EventType);
                    break;
            }
        }

        #region Event Handling of Wx Controls

        private void Handle_EVT_ACTIVATE(object sender, wx.Event e)
        {
            // Skipped lets wx continue its default activation handling after the managed events
            // run.
            e.Skipped = true;
            if (((ActivateEvent)e).Active)
            {
                OnActivated(EventArgs.Empty);
            }
            else
            {
                OnDeactivate(EventArgs.Empty);
            }
        }

        private void Handle_EVT_CLOSE(object sender, wx.Event e)
        {
            CloseEvent args = (wx.CloseEvent)e;
            // Only a vetoable close lets handlers cancel; the reason given is UserClosing. A
            // non-vetoable close always proceeds. Unlike Close, this path neither releases the
            // mouse capture nor leaves full screen.
            if (args.CanVeto)
            {
                FormClosingEventArgs a = new FormClosingEventArgs(CloseReason.UserClosing, false);
                this.OnClosing(a);
                if (a.Cancel)
                {
                    args.Veto(true);
                    return;
                }
            }

            if (this.WxWidgetsDialog != null)
            {
                if (this.WxWidgetsDialog.Modal)
                {
                    this.WxWidgetsDialog.EndModal((int)StandardID.Cancel);
                }
                else
                {
                    this.WxWidgetsDialog.Destroy();
                }
            }
            else if (this.WxWidgetsFrame != null)
            {
                this.WxWidgetsFrame.Destroy();
            }

            // Shares postCloseSent with Close, so a Close that triggered this event does not raise
            // the closed events twice.
            if (!this.postCloseSent)
            {
                this.postCloseSent = true;
                this.OnClosed(EventArgs.Empty);
                this.OnFormClosed(new FormClosedEventArgs(CloseReason.None));
            }
        }

        #endregion


        #region Event Invocator Functions

        private void OnLoad(EventArgs Args)
        {
            EventHandler Handler = (EventHandler)Events[EventIdLoad];
            if (Handler != null) Handler(this, Args);
        }

        private void OnActivated(EventArgs Args)
        {
            // Recorded before the handlers run, so they already see this form as ActiveForm.
            Form._activeForm = this;

            EventHandler Handler = (EventHandler)Events[EventIdActivated];
            if (Handler != null) Handler(this, Args);
        }

        private void OnDeactivate(EventArgs Args)
        {
            // Only the recorded form may clear it, so a late deactivate from an older form does
            // not undo a newer activation.
            if (Form._activeForm == this)
            {
                Form._activeForm = null;
            }

            EventHandler Handler = (EventHandler)Events[EventIdDeactivate];
            if (Handler != null) Handler(this, Args);
        }

        private void OnClosed(EventArgs Args)
        {
            EventHandler Handler = (EventHandler)Events[EventIdClosed];
            if (Handler != null) Handler(this, Args);
        }

        private void OnClosing(FormClosingEventArgs Args)
        {
            // .net sends the same type of event arguments on two different handlers, so both are raised.
            System.ComponentModel.CancelEventHandler Handler1 = (System.ComponentModel.CancelEventHandler)Events[EventIdClosing];
            // The second handler sees any Cancel set by the first and may change it; the final
            // value decides the close.
            if (Handler1 != null)
            {
                Handler1(this, Args);
            }

            FormClosingEventHandler Handler2 = this.Events[EVENT_FORMCLOSING] as FormClosingEventHandler;
            if (Handler2 != null)
            {
                Handler2(this, Args);
            }
        }

        private void OnFormClosed(FormClosedEventArgs Args)
        {
            FormClosedEventHandler Handler = (FormClosedEventHandler)Events[EventIdFormClosed];
            if (Handler != null) Handler(this, Args);
        }

        protected virtual void WndProc(ref Message m)
        {
        }

        #endregion


        public void WxAssureOnScreen()
        {
            // Make sure we are inside screen bounds ...
            Rectangle rec = this.Bounds;
            // The union of all display geometries is the usable desktop; bounds fully inside it
            // leave the form untouched.
            wx.Region region = new wx.Region();
            Display[] displays = wx.Display.GetDisplays();
            foreach (Display display in displays)
            {
                region.Union(display.Geometry);
            }
            if (RegionContain.wxINSIDE == region.Contains(rec))
            {
                return;
            }

            int d;
            if (CanWxWidgetsControlBeUsed)
            {
                d = Display.GetFromWindow(this.WxWidgetsControl);
            }
            else
            {
                d = Display.GetFromPoint(this.Location);
            }
            // A negative index means no display matched, so the first display is used.
            if (d < 0)
            {
                d = 0;
            }
            Display display2 = displays[d];
            Rectangle clientArea = display2.ClientArea;
            // A form larger than the client area in either dimension shrinks to 70% of it, then is
            // centred. For example, a 2000x900 form on a 1920x1040 area at (0,0) becomes 1344x728
            // at (288,156).
            if (clientArea.Size.Width < this.Width || clientArea.Size.Height < this.Height)
            {
                this.Size = new Size((int)(clientArea.Width * 0.7), (int)(clientArea.Height * 0.7));
            }
            this.Location = new Point(clientArea.X + (clientArea.Width - this.Width) / 2, clientArea.Y + (clientArea.Height - this.Height) / 2);
        }

    }
}
