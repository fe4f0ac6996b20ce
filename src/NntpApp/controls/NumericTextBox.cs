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
#if WXWIDGETS
			DefaultValidator = new TextValidator( TextValidatorStyle.Numeric );
#endif
		}
#if !WXWIDGETS

		/// <summary>
		/// Only digits and control keys (backspace, copy, paste) are taken.
		/// </summary>
		protected override void OnKeyPress( KeyPressEventArgs e )
		{
			if( !char.IsDigit( e.KeyChar ) && !char.IsControl( e.KeyChar ) )
				e.Handled = true;
			base.OnKeyPress( e );
		}
#endif
	}
}
