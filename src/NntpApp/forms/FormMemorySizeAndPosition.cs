/*
 * Saves a form's size and screen position to AppConfig whenever the form moves or resizes in the
 * normal window state, and applies the saved values on request. The constructor hooks Resize and
 * Move, but nothing is saved until RestoreSizeAndPosition has run once and set listenToResize.
 */
using System.Windows.Forms;
using NntpApp.nntp;

namespace NntpApp.forms
{
//------------------------------------------------------------------------------
	public class FormMemorySizeAndPosition
	{
		private string configKeyPrefix;
		private Form owner;
		/// <summary>
		/// False until RestoreSizeAndPosition finishes, so moves and resizes made during setup are
		/// not saved.
		/// </summary>
		private bool listenToResize;

		public FormMemorySizeAndPosition(Form owner, string configKeyPrefix)
		{
			this.configKeyPrefix = configKeyPrefix;
			this.owner = owner;
			owner.Resize += RememberSizeAndPosition;
			owner.Move += RememberSizeAndPosition;
		}

		public void RememberSizeAndPosition(object sender, System.EventArgs e)
		{
			// Sizes from the minimized or maximized state are ignored, so the stored bounds are
			// always normal-state ones.
			if (listenToResize && owner.WindowState == FormWindowState.Normal)
			{
				AppConfig.Instance.Set(configKeyPrefix + ".width", owner.Width);
				AppConfig.Instance.Set(configKeyPrefix + ".height", owner.Height);
				AppConfig.Instance.Set(configKeyPrefix + ".x", owner.Location.X);
				AppConfig.Instance.Set(configKeyPrefix + ".y", owner.Location.Y);
				// Saves on every event, so dragging a window writes the configuration many times.
				AppConfig.Instance.Save();
			}
		}

		public void RestoreSizeAndPosition()
		{
			// Cleared while SetBounds runs, so the Move and Resize events it raises do not write
			// the values back.
			listenToResize = false;

			if (owner.WindowState != FormWindowState.Maximized)
			{
				int width = AppConfig.Instance.GetInt(configKeyPrefix + ".width", owner.Width);
				int height = AppConfig.Instance.GetInt(configKeyPrefix + ".height", owner.Height);
				// The value -1 marks a missing position. If either coordinate is missing, nothing
				// is applied, including the saved size.
				int x = AppConfig.Instance.GetInt(configKeyPrefix + ".x", -1);
				int y = AppConfig.Instance.GetInt(configKeyPrefix + ".y", -1);

				if (x != -1 && y != -1)
				{
					owner.SetBounds(x, y, width, height);
					// Manual makes the form use the restored location instead of a computed start
					// position.
					owner.StartPosition = FormStartPosition.Manual;
				}
			}

			listenToResize = true;
		}
	}
// END OF FILE //
}
