/*
 * Prepares the download queue panel. Before creation, the queue and newsgroup columns of its
 * TableTask are marked auto-sizable. Layout then adds a toolbar row, with the info label pushed to
 * the right, and the table below it, both padded 10 pixels at the sides.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using System.Windows.Forms.Customization.SimpleArrangement;
using NntpApp.forms;
using wx;
namespace wxNntpApp.forms {
	/// <summary>
	/// Customization layout for form NntpApp.forms.QueuePanel
	/// </summary>
	[CustomizationAttribute(typeof(NntpApp.forms.QueuePanel))]
	public class QueuePanel : ILayout, IBeforeCreateControl {
		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public QueuePanel() {
		}
		#endregion
		#region Before Create Control
		/// <summary>
		/// Non-standard widgets and properties that have to be created before the control is created
		/// </summary>
		public void BeforeCreateControl(Control Control) {
			wx.Log.LogTrace ("table", "QueuePanel.BeforeCreateControl");
			// Relies on the child named table being a TableTask; otherwise the next line fails.
			NntpApp.controls.TableTask table = Control.Controls["table"] as NntpApp.controls.TableTask;
			table.GetColumn("queue").AutoSizable = 1;
			table.GetColumn("newsgroup").AutoSizable = 1;
		}
		#endregion
		#region Layout
		public void Layout(Control Control) {
			wx.Sizer queuePanelSizer = Control.WxWidgetsControl.Sizer;
			wx.Sizer toolbarSizer = new BoxSizer(Orientation.HORIZONTAL);
			toolbarSizer.Add(Control.Controls["toolbar"].WxWidgetsControl);
			// The stretch spacer takes all free width in the row, which pushes labelInfo to the
			// right edge.
			toolbarSizer.AddStretchSpacer(1);
			toolbarSizer.Add (Control.Controls["labelInfo"].WxWidgetsControl, 0, SizerFlags.ALIGN_CENTRE_VERTICAL);
			// EXPAND makes the row span the panel width. Without it, the stretch spacer would have
			// no extra width to take.
			queuePanelSizer.Add(toolbarSizer, 0, SizerFlags.EXPAND | SizerFlags.LEFT | SizerFlags.RIGHT, 10);
			queuePanelSizer.Add(Control.Controls["table"].WxWidgetsControl, 1, SizerFlags.EXPAND | SizerFlags.LEFT | SizerFlags.RIGHT | SizerFlags.BOTTOM, 10);
		}
		#endregion
	}
}
