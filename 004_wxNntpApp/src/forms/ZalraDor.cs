/*
 * Adapts the main window for the wxWidgets-backed Windows Forms layer. Before creation it trims
 * unused controls and two tray menu entries, and it hooks disposal and close handlers. After
 * creation it registers the window as the application main window and creates the tray icon.
 * Layout stacks the remaining controls in one vertical sizer. BeforeCreateControl and
 * AfterCreateControl cast the control to NntpApp.forms.ZalraDor, so any other type gives a null
 * form and fails on first use.
 */
using System;
using NntpApp;
using NntpApp.forms;
using NntpApp.settings;
using NntpApp.util;
using NntpApp.util.layout;
using NntpCore;
using wx;
// let CustomizationAttribute work
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using Application = System.Windows.Forms.Application;
using Control = System.Windows.Forms.Control;
using Form = System.Windows.Forms.Form;

namespace wxNntpApp.forms
{
	[CustomizationAttribute(typeof (NntpApp.forms.ZalraDor))]
	public class ZalraDor : ILayout, IBeforeCreateControl, IAfterCreateControl
	{
		#region Overrides of ILayout
		public ZalraDor()
		{
		}

		#region member methods
		/// <summary>
		/// When the window is disposed, this turns off wx object destructor calls and marks the
		/// application as no longer running.
		/// </summary>
		private void Control_Disposed(object sender, EventArgs e)
		{
			wx.Object.CallWxObjectDestructor = false;
			Application.IsApplicationRunning = false;
		}
		#endregion

		#region Implementation of IBeforeCreateControl
		public void BeforeCreateControl(Control Control)
		{
			#region UI-Controls
			Control.RequiresLayoutOnResize();
			Control.Controls.Remove("downloadModePanel");
			((Control) Control.Controls["audioPlayerControl"]).Visible = false;

			Control.Disposed += new EventHandler(Control_Disposed);

			// remove controls from context menu
			NntpApp.forms.ZalraDor form = Control as NntpApp.forms.ZalraDor;
			// Index 4 is removed before index 3 so the lower index still points at the intended
			// item. With items 0 to 5 this drops the original 4 and 3, while the reverse order
			// would drop 3 and then the original 5.
			form.trayIcon.ContextMenu.MenuItems.RemoveAt(4);
			form.trayIcon.ContextMenu.MenuItems.RemoveAt(3);

			// dispose trayicon, prevent crash
			form.Closed += delegate
				{
					wx.Log.LogTrace("app", "Closed");
					wx.Log.LogTrace("app", "about to dispose NotifyIcon");
					if (form.trayIcon.WxWidgetsTaskBarIcon != null)
					{
						form.trayIcon.WxWidgetsTaskBarIcon.PopupMenu(null);
						form.trayIcon.Dispose();
					}
				};

			// resize
			Control.ClientSize = Form.DefaultSize;
			#endregion
		}
		#endregion

		#region Implementation of IAfterCreateControl
		public void AfterCreateControl(Control Control)
		{
			// main window
			Form.ApplicationMainWindow = (Form)Control;

			// subcontrols
			NntpApp.forms.ZalraDor form = Control as NntpApp.forms.ZalraDor;
			form.trayIcon.CreateControl(); // create NotifyIcon (not done automatically)
		}
		#endregion

		public void Layout(Control Control)
		{
			wx.Sizer sizer = new wx.BoxSizer(wx.Orientation.wxVERTICAL);
			sizer.Add(Control.FindControl("tabControl").WxWidgetsControl, 0, wx.SizerFlags.wxEXPAND, 0);
			// Only contentPanel has proportion 1, so it takes all extra height. The hidden audio
			// player takes no space while it stays hidden.
			sizer.Add(Control.Controls["contentPanel"].WxWidgetsControl, 1, wx.SizerFlags.wxEXPAND, 0);
			sizer.Add(Control.Controls["audioPlayerControl"].WxWidgetsControl, 0, wx.SizerFlags.wxEXPAND, 0);
			sizer.Add(Control.Controls["statusBar"].WxWidgetsControl, 0, wx.SizerFlags.wxEXPAND, 0);
			// The sizer is attached and Layout() is called at once, so the arrangement applies now
			// and not only on a later resize.
			Control.WxWidgetsControl.AutoLayout = true;
			Control.WxWidgetsControl.Sizer = sizer;
			Control.WxWidgetsControl.Layout();
		}
		#endregion
	}
}
