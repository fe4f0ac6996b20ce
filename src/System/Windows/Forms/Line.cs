using System.Drawing;

namespace System.Windows.Forms
{
	/// <summary>
	/// A one pixel wide vertical separator, as put between groups of toolbar items.
	/// </summary>
	public class Line : Control
	{
		#region variables
		private const int Inset = 4;
		#endregion

		#region constructor
		public Line()
		{
			Size = new Size(1, 16);
			ForeColor = SystemColors.ControlDark;
		}
		#endregion

		#region layout and painting
		/// <summary>
		/// As tall as its parent less a small inset at top and bottom.
		/// </summary>
		public override Size GetPreferredSize(Size proposedSize)
		{
			int height = Parent != null ? Parent.ClientSize.Height - 2 * Inset : Height;
			return new Size(1, Math.Max(1, height));
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			using (Pen pen = new Pen(ForeColor))
			{
				e.Graphics.DrawLine(pen, 0, 0, 0, Height);
			}
			base.OnPaint(e);
		}
		#endregion
	}
}
