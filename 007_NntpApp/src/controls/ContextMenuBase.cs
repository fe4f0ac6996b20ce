using System.Windows.Forms;

namespace NntpApp.controls
{
	/// <summary>
	/// Empty UserControl base with no members or behaviour of its own.
	/// </summary>
	public class ContextMenuBase : UserControl
	{
		public ContextMenuBase()
		{
		}
	}
}
