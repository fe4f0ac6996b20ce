/*
 * Arranges the suggestion dialog through the base simple arrangement and reports the Send button's
 * ID as the affirmative button.
 */
namespace wxNntpApp.nntp.upload
{
	using System.Windows.Forms;
	using System.Windows.Forms.Customization;
	using System.Windows.Forms.Customization.SimpleArrangement;
	using wx;
	using Type = System.Type;
	
	[CustomizationAttribute(typeof(ZalraDor.upload.UploadSuggestionForm))]
	public class UploadSuggestionForm : DialogFitSimpleArrangement, IBeforeCreateControl
	{
		private wx.Button SendButton { get; set; }
		/// <summary>
		/// Returns -1 until Layout has stored the button, or when the control named "buttonSend" is
		/// not a wx.Button.
		/// </summary>
		protected override int AffirmativeButtonId { get { return SendButton != null ? SendButton.ID : -1; } }
		
		public override void Layout(Control Control)
		{
			// Stored before base.Layout so that AffirmativeButtonId already returns the button's
			// ID while the base layout runs.
			SendButton = Control.Controls["buttonSend"].WxWidgetsControl as wx.Button;
			base.Layout(Control);
		}
		#region IBeforeCreateControl implementation
		public void BeforeCreateControl(Control Control)
		{
			Control.Controls["textBoxComment"].RequiresMinHeight();
		}
		#endregion
	}
}
