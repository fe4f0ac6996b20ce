using System.Windows.Forms;

namespace NntpApp.controls
{
	/// <summary>
	/// UserControl base of the context menus: a subclass builds its menu and hands it out through
	/// GetContextMenu.
	/// </summary>
	public class ContextMenuBase : UserControl
	{
		public ContextMenuBase()
		{
		}

		/// <summary>
		/// The menu for the table the control serves; the base has none.
		/// </summary>
		public virtual ContextMenuStrip GetContextMenu()
		{
			return null;
		}
	}
}
