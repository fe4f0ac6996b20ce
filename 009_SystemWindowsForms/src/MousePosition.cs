/*
 * Reads the current mouse position from wxWidgets, and X and Y each make a separate query.
 */
namespace System.Windows.Forms
{
  public class MousePosition
  {
    public MousePosition()
    {
    }

    public static int X
    {
      get { return global::wx.Utils.GetMousePosition().X; }
    }

    public static int Y
    {
      get { return global::wx.Utils.GetMousePosition().Y; }
    }
  }
}
