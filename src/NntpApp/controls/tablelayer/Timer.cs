/*
 * Connects one table to the shared LayerTimers tick. On each tick it calls Refresh on every layer
 * element of the table with the current time. It skips ticks while the control is disposed or
 * hidden, the table is hidden, or the table has no items. Disposing the control unsubscribes it.
 */
using System;

using NntpApp.nntp;
using System.Windows.Forms;

namespace NntpApp.controls.tablelayer
{
	public class Timer<T>
	{
		private Control _Control;
		private Table<T> _Table;

		public Timer(Control Control, Table<T> Table)
		{
			this._Control = Control;
			this._Table = Table;
			LayerTimers.AddClient(new EventHandler(this.Timer_Tick));
			Control.Disposed += new EventHandler(this.Control_Disposed);
		}

		private void Control_Disposed(object sender, EventArgs e)
		{
			this._Control = null;
			// A new delegate for the same instance and method compares equal, so this removes the
			// handler added in the constructor.
			LayerTimers.RemoveClient(new EventHandler(this.Timer_Tick));
		}

		private void Timer_Tick(object sender, EventArgs e)
		{
			if (this._Control == null || this._Control.IsDisposed)
			{
				return;
			}
			if (this._Control.Visible == false || this._Table == null || this._Table.Visible == false || this._Table.Items.Count == 0)
			{
				return;
			}
			System.Collections.Generic.List<Table<T>.LayerElement> layerElements = this._Table.GetLayerElements();
			for (int i = 0; i < layerElements.Count; i++)
			{
				Table<T>.LayerElement layerElement = layerElements[i];
				// DateTime ticks are 100 ns each, so dividing by 10000 gives milliseconds.
				layerElement.Refresh(DateTime.Now.Ticks / 10000L);
			}
		}
	}
}
