using System;
using System.Windows.Forms;

namespace NntpApp.controls
{
	public class TableWatchResult : Control
	{
	}
}
