/*
 * Gives the rename dialog the stock dialog arrangement by deriving from DialogFitSimpleArrangement
 * with no overrides.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using System.Windows.Forms.Customization.SimpleArrangement;
using wx;

using NntpApp.forms;
namespace wxNntpApp.forms
{
  [Customization(typeof(NntpApp.forms.RenameFileForm))]
  public class RenameFileForm : DialogFitSimpleArrangement
  {
  }
}
