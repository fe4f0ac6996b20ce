using System.Windows.Forms;
using System.Windows.Forms.Customization;
using System.Windows.Forms.Customization.SimpleArrangement;
using wx;
using NntpApp.forms;

namespace wxNntpApp.nntp.zalrador
{
  /// <summary>
  /// Gives the invalid-account info dialog the stock dialog arrangement by deriving from
  /// DialogFitSimpleArrangement with no overrides.
  /// </summary>
  [Customization(typeof(NntpApp.nntp.server.InfoAccountInvalidForm))]
  public class InfoAccountInvalidForm : DialogFitSimpleArrangement
  {
  }
}
