/*
 * A button that, when cloned, copies the shared control properties and then its own DialogResult
 * onto the target button.
 */
using System.Windows.Forms;
using NntpApp.util;

namespace NntpApp.controls {
	public class PlaceholderButton : Button, ICloneControlProperties {

		public PlaceholderButton() {
		}
    
		public void CloneProperties(Control dst) {
			GraphicsUtil.CopyControlProperties(this, dst);

			Button		newButton = dst as Button;

			newButton.DialogResult = DialogResult;
		}

	}
}
