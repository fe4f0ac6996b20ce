/*
 * Before the edit-links dialog's controls are created, fixes its border style and moves every
 * child of "panel" directly onto the form, then drops the panel.
 */
namespace wxNntpApp.nntp.upload
{
	using System.Windows.Forms;
	using System.Windows.Forms.Customization;
	using System.Windows.Forms.Customization.SimpleArrangement;
	using wx;
	
	
	[CustomizationAttribute(typeof(ZalraDor.upload.UploadEditLinksForm))]
	public class UploadEditLinksForm : DialogFitSimpleArrangement, IBeforeCreateControl
	{
		#region IBeforeCreateControl implementation.
		public void BeforeCreateControl(Control Control)
		{
			(Control as Form).FormBorderStyle = FormBorderStyle.FixedDialog;
			Control panel = Control.Controls["panel"];
			// The loop ends only because each Add takes the control out of the panel's collection;
			// moving index 0 each time keeps the children's order.
			while (panel.Controls.Count > 0)
				Control.Controls.Add(panel.Controls[0]);
			Control.Controls.Remove(panel);
			
			Control.Controls["textBoxLinks"].RequiresMinHeight();
		}
		#endregion
	}
}
