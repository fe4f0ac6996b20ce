/*
 * Builds a new vertical sizer for the message editor and installs it on the form. At the top is a
 * two-column grid of label and field pairs. Below it the message text takes the remaining height,
 * and at the bottom a row holds the Send and Cancel buttons, pushed to the right.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using System.Windows.Forms.Customization.SimpleArrangement;
using NntpApp.forms;
using wx;
namespace wxNntpApp.forms {
	/// <summary>
	/// Customization layout for form NntpApp.forms.WriteMessageForm
	/// </summary>
	[CustomizationAttribute(typeof(NntpApp.forms.WriteMessageForm))]
	public class WriteMessageForm : ILayout {
		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public WriteMessageForm() {
		}
		#endregion
		#region Layout
		/// <summary>
		/// Setup the layout once the control has been created
		/// </summary>
		/// <param name="Control">Control that will be layed out</param>
		public void Layout(Control Control) {
			wx.Sizer mainSizer = new BoxSizer (Orientation.VERTICAL);
			// Five rows and two columns, with 5 pixels between rows and 10 between columns. The
			// ten Add calls below fill it row by row.
			FlexGridSizer gridSizer = new FlexGridSizer(5, 2, 5, 10);
			// Only the field column grows, so extra width goes to the fields and the labels keep
			// their natural width.
			gridSizer.AddGrowableCol(1);
			// A minimum width of 300 with height -1 widens the user name and email fields while
			// keeping their default height.
			Control.Controls ["username"].WxWidgetsControl.MinSize = new System.Drawing.Size (300, -1);
			Control.Controls ["email"].WxWidgetsControl.MinSize = new System.Drawing.Size (300, -1);
			gridSizer.Add(Control.Controls["label1"].WxWidgetsControl, 0, SizerFlags.ALIGN_CENTRE_VERTICAL);
			gridSizer.Add(Control.Controls["username"].WxWidgetsControl);
			gridSizer.Add(Control.Controls["label2"].WxWidgetsControl, 0, SizerFlags.ALIGN_CENTRE_VERTICAL);
			gridSizer.Add(Control.Controls["email"].WxWidgetsControl);
			// Two 20-pixel spacers fill row three, leaving an empty row between the sender fields
			// and the subject.
			gridSizer.AddSpacer (20);
			gridSizer.AddSpacer (20);
			gridSizer.Add(Control.Controls["label4"].WxWidgetsControl, 0, SizerFlags.ALIGN_CENTRE_VERTICAL);
			// Only subject has EXPAND, so it alone stretches across the growable column.
			gridSizer.Add(Control.Controls["subject"].WxWidgetsControl, 0, SizerFlags.EXPAND);
			gridSizer.Add(Control.Controls["label5"].WxWidgetsControl, 0, SizerFlags.ALIGN_CENTRE_VERTICAL);
			gridSizer.Add(Control.Controls["newsgroup"].WxWidgetsControl);
			mainSizer.Add (gridSizer, 0, SizerFlags.EXPAND | SizerFlags.LEFT | SizerFlags.RIGHT | SizerFlags.TOP, 10);
			mainSizer.Add(Control.Controls["msgText"].WxWidgetsControl, 1,
				SizerFlags.EXPAND | SizerFlags.LEFT | SizerFlags.RIGHT | SizerFlags.TOP, 10);
			wx.Sizer buttonSizer = new BoxSizer(Orientation.HORIZONTAL);
			// The stretch spacer pushes both buttons to the right edge.
			buttonSizer.AddStretchSpacer (1);
			buttonSizer.Add(Control.Controls["buttonSend"].WxWidgetsControl, 0, SizerFlags.RIGHT, 10);
			buttonSizer.Add(Control.Controls["buttonCancel"].WxWidgetsControl);
			mainSizer.Add (buttonSizer, 0, SizerFlags.EXPAND | SizerFlags.ALL, 10);
			Control.WxWidgetsControl.Sizer = mainSizer;
		}
		#endregion
	}
}
