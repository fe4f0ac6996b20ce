/*
 * Lets a control copy its properties onto another destination Control.
 */
using System.Windows.Forms;

namespace NntpApp.controls
{
	public interface ICloneControlProperties
	{
        void CloneProperties(Control dst);
	}
}
