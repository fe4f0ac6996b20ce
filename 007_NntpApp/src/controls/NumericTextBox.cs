using System.Windows.Forms;
#if WXWIDGETS
using wx;
#endif

namespace NntpApp.controls
{
	/// <summary>
	/// Text box that accepts only numeric input through a numeric text validator.
	/// </summary>
	public class NumericTextBox : TextBox
	{
        public NumericTextBox()
            : base()
		{
			DefaultValidator = new TextValidator( TextValidatorStyle.Numeric );
		}
	}
}
