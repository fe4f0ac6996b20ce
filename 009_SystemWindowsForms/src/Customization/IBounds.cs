/*
 * Contract for giving a control a rectangle as its bounds.
 */
using System.Drawing;

namespace System.Windows.Forms.Customization
{
  public interface IBounds
  {
    void SetBounds(Control Control, Rectangle Bounds);
  }
}
