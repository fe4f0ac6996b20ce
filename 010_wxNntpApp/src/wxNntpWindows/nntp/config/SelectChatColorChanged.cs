/*
 * Configures the chat colour dialog through LastRowArrangement. Two overrides supply the
 * arrangement's values, FitControl set to true and "buttonMoreColors" as the spacer control. Panel
 * children are given their back colour and have their current size fixed as their minimum size
 * before creation.
 */
using System.Windows.Forms.Customization;
using System.Windows.Forms.Customization.SimpleArrangement;
using System.Windows.Forms;

namespace wxNntpWindows.nntp.config
{
	/// <summary>
	/// Wx wrapper for chat color selection dialog.
	/// </summary>
	[Customization(typeof(NntpApp.nntp.config.SelectChatColorForm))]
	public class SelectChatColorChanged : LastRowArrangement, IBeforeCreateChildControl
	{
		protected override bool FitControl
		{
			get { return true; }
		}

		protected override string SpacerControl
		{
			get { return "buttonMoreColors"; }
		}

		public void BeforeCreateChildControl(Control Parent, Control Child)
		{
			// Only Panel children are changed; every other child is created with its own settings.
			if (Child is Panel)
			{
				Child.ApplyBackColor = true;
				// Using the current size as the minimum keeps each panel from being shrunk below
				// its design size when the dialog is fitted.
				Child.MinimumSize = Child.Size;
			}
		}
	}
}
