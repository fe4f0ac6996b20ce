using System.Windows.Forms;
#if WXWIDGETS
using wx;
#endif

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
