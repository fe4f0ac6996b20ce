/*
 * Runs an ErrorDiagnosis when the dialog loads and adds each message to a scrolling layout area as
 * a coloured bullet line. The message and finished callbacks arrive on the diagnosis worker thread
 * and are passed to the UI thread with Invoke. OK stays disabled and the cursor stays busy until
 * the run finishes. Closing the dialog disposes it, and disposing cancels the diagnosis so no
 * further callbacks reach the form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NntpApp.util;
using NntpApp.util.layout;

namespace NntpApp.nntp.server
{
	public class ErrorDiagnosisForm : Form 
	{
		private static XResource		resource = new XResource("win/Nntp/ErrorDiagnosis$");

		private ErrorDiagnosis			errorDiagnosis = null;

		private Button				buttonOK;
		private Button				buttonCancel;
		private LayoutControl		areaControl;
		private Panel				panel1;
		private Button				buttonMore;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ErrorDiagnosisForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			errorDiagnosis = null;
			components = null;

			Icon = ZalraDor.forms.ZalraDorForm.AppIcon;
			Text = resource.Title;

			WinUtil.Translate(resource, buttonMore);
			buttonOK.Text = resource.OK;
			buttonCancel.Text = resource.Cancel;
			WinUtil.InitColors(this);
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing) 
			{
				// Cancel makes the worker drop its remaining messages and skip Finished once the
				// current step ends.
				if (errorDiagnosis != null) errorDiagnosis.Cancel();
				if(components != null)  components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.areaControl = new LayoutControl();
			this.panel1 = new System.Windows.Forms.Panel();
			this.buttonMore = new System.Windows.Forms.Button();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.buttonOK.Enabled = false;
			this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOK.Location = new System.Drawing.Point(460, 364);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 0;
			this.buttonOK.Text = "{o&k}OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonCancel.Location = new System.Drawing.Point(540, 364);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 1;
			this.buttonCancel.Text = "{cancel}&Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// areaControl
			// 
			this.areaControl.AutoScroll = true;
			this.areaControl.AutoScrollMargin = new System.Drawing.Size(5, 5);
			this.areaControl.AutoScrollMinSize = new System.Drawing.Size(0, 10);
			this.areaControl.BackColor = System.Drawing.SystemColors.ControlLight;
			this.areaControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.areaControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
			this.areaControl.Location = new System.Drawing.Point(0, 0);
			this.areaControl.Name = "areaControl";
			this.areaControl.Size = new System.Drawing.Size(604, 332);
			this.areaControl.TabIndex = 2;
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel1.Controls.Add(this.areaControl);
			this.panel1.Location = new System.Drawing.Point(8, 12);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(608, 336);
			this.panel1.TabIndex = 3;
			// 
			// buttonMore
			// 
			this.buttonMore.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.buttonMore.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonMore.Location = new System.Drawing.Point(8, 364);
			this.buttonMore.Name = "buttonMore";
			this.buttonMore.TabIndex = 4;
			this.buttonMore.Text = "{buttonMore}&More";
			this.buttonMore.Click += new System.EventHandler(this.buttonMore_Click);
			// 
			// ErrorDiagnosisForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(624, 398);
			this.Controls.Add(this.buttonMore);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Cursor = System.Windows.Forms.Cursors.AppStarting;
			this.MaximizeBox = false;
			this.Name = "ErrorDiagnosisForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Server Tests";
			this.Load += new System.EventHandler(this.OnLoad);
			this.Closed += new System.EventHandler(this.OnClosed);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void OnLoad(object sender, EventArgs e)
		{
			using(System.Drawing.Graphics graphics = CreateGraphics())
			{
				WinUtil.FixOKCancel(this, buttonOK, buttonCancel);
				WinUtil.FixButtons(graphics, buttonOK, buttonCancel);
				WinUtil.FixButtons(graphics, buttonMore);
			}

			List<Element> elements = new List<Element>();
			elements.Add(new ElMargin(10, 10));
			elements.Add(new ElVSpace(10));
			areaControl.AddElements(elements);

			// A run left over from an earlier load is cancelled before it is replaced.
			if (errorDiagnosis != null) errorDiagnosis.Cancel();
			errorDiagnosis = new ErrorDiagnosis();
			errorDiagnosis.OnMessage += new ErrorDiagnosis.MessageDlg(this.OnDiagMessage);
			errorDiagnosis.Finished += new ErrorDiagnosis.FinishedDlg(this.OnDiagFinished);

			// Two of the test servers are news servers, whose greeting must start with 200 or 201;
			// the third only needs to accept the connection.
			errorDiagnosis.AddTestServer("news-secure.example", 443, true);
			errorDiagnosis.AddTestServer("news.example", 119, true);
			errorDiagnosis.AddTestServer("www.example", 80, false);

			errorDiagnosis.Start();
		}

		private void OnClosed(object sender, EventArgs e)
		{
			Dispose();
		}

		private void OnDiagMessage(ErrorDiagnosisMessage message)
		{
			try
			{
				// Messages can still arrive after the form is closed. The empty catch covers the
				// form being disposed between this check and Invoke.
				if (IsDisposed) return;
				Invoke(new ErrorDiagnosis.MessageDlg(this._OnDiagMessage), new object[] { message });
			}
			catch(Exception) {}
		}

		private void OnDiagFinished()
		{
			try
			{
				if (IsDisposed) return;
				Invoke(new ErrorDiagnosis.FinishedDlg(this._OnDiagFinished));
			}
			catch(Exception) {}
		}

		private void _OnDiagMessage(ErrorDiagnosisMessage message)
		{
			try
			{
				List<Element> elements = new List<Element>();
				elements.Add(new ElText(areaControl.Font, ""));
				System.Drawing.Image image = BulletImage(message.ErrorType);
				if (image != null)
				{
					ElImage el = new ElImage(image, false, 4);
					el.VAlign = VAlignEnum.Top;
					elements.Add(el);
				}

				// The margin is closed again by ElMarginEnd after the text, so the indent applies
				// only to the message text beside the bullet.
				ElMargin margin = new ElMargin(23, 0);
				elements.Add(margin);

				ElText elText = new ElText(areaControl.Font, message.Text);
				// Sets the plain-text form of this element: the message framed by line breaks.
				elText.ToTextStr = "\r\n" + message.Text + "\r\n\r\n";
				elements.Add(elText);

				elements.Add(new ElMarginEnd(margin));
				elements.Add(new ElNewLine());
				elements.Add(new ElVSpace(8));

				areaControl.AddElements(elements);
			}
			catch(Exception) {}
		}

		private System.Drawing.Image BulletImage(ErrorType error)
		{
			if (error == ErrorType.Error) return Images.BulletRed;
			else if (error == ErrorType.Info)	return Images.BulletBlue;
			else if (error == ErrorType.Success)	return Images.BulletGreen;
			else if (error == ErrorType.Warning)	return Images.BulletYellow;
			// Any other error type also gets the red bullet used for Error.
			return Images.BulletRed;
		}


		private void _OnDiagFinished()
		{
			try
			{
				// Undoes the AppStarting cursor and the disabled OK button set up in the designer,
				// now that the run has ended.
				Cursor = Cursors.Default;
				WinUtil.SetBusy(this, false);

				buttonOK.Enabled = true;
				List<Element> elements = new List<Element>();
				elements.Add(new ElVSpace(20));

				areaControl.AddElements(elements);
			}
			catch(Exception) {}
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void buttonMore_Click(object sender, EventArgs e)
		{
			// Opens serverdefault.xml from the configuration folder through WinUtil.OpenFile.
			WinUtil.OpenFile(System.IO.Path.Combine(Program.CfgPath, "serverdefault.xml"));
		}

	}
}
