using System.Windows.Forms;
using wx;

namespace NntpApp.controls
{
    /// <summary>
    /// Empty UserControl base for self-painting scroll windows.
    /// </summary>
    public class BaseSelfPaintingScrollWindow : UserControl
    {
        public BaseSelfPaintingScrollWindow()
        {
        }
    }
}
