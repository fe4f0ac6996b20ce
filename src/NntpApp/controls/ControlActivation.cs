/*
 * Tracks whether the control's top-level form is the active window and repaints the control on
 * each change. Init needs the control already placed on a form, because it hooks that form's
 * events.
 */
using System;
using System.Windows.Forms;

namespace NntpApp.controls
{
	public class ControlActivation
	{
		private Control control;

		public bool Active { get { return active; } }
		/// <summary>
		/// Starts true, so Active reads true until the first Deactivate.
		/// </summary>
		private bool active = true;

		public ControlActivation() {
		}

		public void Init(Control c) {
			control = c;

			var f = c.TopLevelControl as Form;
			f.Activated += Handle_Activated;
			f.Deactivate += Handle_Deactivated;

			f.Disposed += (sender, e) => {
				f.Activated -= Handle_Activated;
				f.Deactivate -= Handle_Deactivated;
			};
		}

		private void Handle_Activated(object sender, EventArgs e) {
			active = true;
			// Repaints at once so drawing can reflect the new Active value.
			control.Refresh();
		}

		private void Handle_Deactivated(object sender, EventArgs e) {
			active = false;
			control.Refresh();
		}
	}
}
