/*
 * Wraps one 16x16 ImageButton in a user control, giving it three shared images and re-raising its
 * click as this control's own ButtonClicked event, with this control as sender. Focus that enters
 * either control is handed straight to the parent.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.util;

namespace NntpApp.controls
{
	[NntpApp.tracking.DisableTracking]
	public class CloseButton : System.Windows.Forms.UserControl
	{
		#region Variables

		public event EventHandler ButtonClicked;			

		/// <summary>
		/// Static, so all CloseButton instances share these image objects.
		/// </summary>
		private static ImageObject imgNormal	= new ImageObject("close_normal.png");
		private static ImageObject imgOver		= new ImageObject("close_over.png");
		private static ImageObject imgClick		= new ImageObject("close_click.png");

		private ImageButton imageButton;
		private System.ComponentModel.Container components = null;

		#endregion
		#region Constructer

		public CloseButton() {
			InitializeComponent();
			imageButton.ImageNormal		= imgNormal;
			imageButton.ImageMouseOver	= imgOver;
			imageButton.ImageClick		= imgClick;
			imageButton.ButtonClicked	+= new EventHandler(imageButton_ButtonClicked);
		}

		#endregion
		#region Overrides

		/// <summary>
		/// Hides the inherited Visible only through a CloseButton-typed reference, and it toggles
		/// just the inner button, not this control.
		/// </summary>
		public new bool Visible {
			get {return imageButton.Visible;}
			set {imageButton.Visible = value;}
		}

		protected override void Dispose(bool disposing) {
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion
		#region Component Designer Code

		private void InitializeComponent() {
			this.imageButton = new ImageButton();
			this.SuspendLayout();

			this.imageButton.Location	= new System.Drawing.Point(0, 0);
			this.imageButton.Name		= "imageButton";
			this.imageButton.Size		= new System.Drawing.Size(16, 16);
			this.imageButton.TabIndex	= 0;
			this.imageButton.Enter += new EventHandler(imageButton_Enter);
			this.Controls.Add(this.imageButton);

			this.Name = "CloseButton";
			this.Size = new System.Drawing.Size(16, 16);
			this.Enter += new EventHandler(CloseButton_Enter);
			this.ResumeLayout(false);
		}

		#endregion
		#region CloseButtonClick Event Handlers
		private void imageButton_ButtonClicked(object sender, System.EventArgs e) {
			// Skips raising when nothing has subscribed.
			if (this.ButtonClicked != null) {
				ButtonClicked(this, e);
			}
		}
		#endregion
		#region CloseButtonEnter Event Handlers
		private void imageButton_Enter(object sender, System.EventArgs e) {
			// Passes focus on so the inner button does not keep it.
			this.Parent.Focus();
		}

		private void CloseButton_Enter(object sender, System.EventArgs e) {
			this.Parent.Focus();
		}
		#endregion
	}
}
