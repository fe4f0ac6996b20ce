/*
 * Shows a borderless popup that lays out the smiley images from Smiley.Instance in a grid of
 * picture boxes, four per row. The form sizes itself to fit the grid and positions itself above
 * the mouse. A press on a box looks up its ImageObject, converts it to a text code, raises
 * SmileySelected at most once, and closes the form. Losing focus or being deactivated also closes
 * it, and closing disposes it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using NntpApp.util;

namespace NntpApp.nntp.chat
{
	/// <summary>
	/// Summary description for SmileySelectForm.
	/// </summary>
	public class SmileySelectForm : System.Windows.Forms.Form
	{
		public delegate void SmileySelectedDlg(string code);

		private System.Windows.Forms.Panel panel1;
		
		private System.ComponentModel.Container components = null;
		private System.Collections.Generic.List<System.Windows.Forms.PictureBox> smileyOptions=new System.Collections.Generic.List<System.Windows.Forms.PictureBox>();
		/// <summary>
		/// ProcessClick uses this to map the clicked box back to its smiley.
		/// </summary>
		private Map<System.Windows.Forms.PictureBox,ImageObject> pictureBoxToCode = new Map<System.Windows.Forms.PictureBox,ImageObject>();
		/// <summary>
		/// Both MouseDown and Click call ProcessClick for one press, so this flag keeps
		/// SmileySelected from firing twice.
		/// </summary>
		private bool selected = false;
		public event SmileySelectedDlg SmileySelected;

		public SmileySelectForm()
		{
			InitializeComponent();

			int outerGap=10;
			// This is the step between the left or top edges of neighbouring cells, not the space
			// between images. For example, the third box is at x = 2*25+10 = 60, and the fifth
			// wraps to x = 10, y = 35.
			int innerGap=25;

			int col = 0;
			int row = 0;

			int maxRight=0;
			int maxBottom=0;
			
			foreach ( ImageObject smiley in Smiley.Instance.GetImages() )
			{
				System.Drawing.Image image = (Image)smiley;
				// A null image is skipped without advancing col, so it leaves no empty cell.
				if (image == null)
					continue;

				int x = col * innerGap + outerGap;
				int y = row * innerGap + outerGap;

				System.Windows.Forms.PictureBox box = new System.Windows.Forms.PictureBox();
				box.Location = new System.Drawing.Point(x,y);
				box.Size = new System.Drawing.Size(image.Width,image.Height);
				box.Image = image;
				box.MouseDown+=new System.Windows.Forms.MouseEventHandler(OnMouseDown);
				box.Click+=new EventHandler(OnClick);
				this.panel1.Controls.Add(box);

                pictureBoxToCode[box] = smiley;

				smileyOptions.Add(box);
				
				// The farthest edges are tracked because images may differ in size.
				maxRight  = System.Math.Max(maxRight, x + image.Width  );
				maxBottom = System.Math.Max(maxBottom, y + image.Height );

				col++;
				if (col == 4)
				{
					col=0;
					row++;
				}
			}

			// The far margin matches outerGap on the left and top. The form is centred
			// horizontally on the mouse and its bottom edge sits at the cursor.
			int width = maxRight  + outerGap;
			int height= maxBottom + outerGap;

			// Move the window to the middle and just above the mouse
			this.Bounds = new System.Drawing.Rectangle( (System.Windows.Forms.Control.MousePosition.X) - (maxRight+outerGap)/2, (System.Windows.Forms.Control.MousePosition.Y) - (maxBottom+outerGap), width, height );
			this.Size = new System.Drawing.Size(width,height);

            NntpApp.util.WinUtil.InitColors(this);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				foreach ( System.Windows.Forms.PictureBox box in smileyOptions )
				{
					// The boxes let go of their images here, but the Image objects themselves are
					// not disposed.
					box.Image = null;
				}

				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.panel1 = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(132, 176);
            this.panel1.TabIndex = 0;
            this.panel1.Leave += new System.EventHandler(this.OnLeave);
            // 
            // SmileySelectForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(132, 176);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MinimumSize = new System.Drawing.Size(40, 40);
            this.Name = "SmileySelectForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Select a smiley";
            this.Closed += new System.EventHandler(this.OnClosedCB);
            this.Leave += new System.EventHandler(this.OnLeave);
            this.Deactivate += new System.EventHandler(this.OnDeactivate);
            this.ResumeLayout(false);

        }
		#endregion

		#region Events
		private void OnLeave(object sender, EventArgs e)
		{
			this.Close();
		}
		private void OnDeactivate(object sender, EventArgs e)
		{
			this.Close();
		}
		private void OnClosedCB(object sender, EventArgs e)
		{
			// Closing disposes the form, so an instance cannot be shown again after it closes.
			this.Dispose();
		}

        private void OnMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            ProcessClick(sender);
        }
        private void OnClick(object sender, System.EventArgs e)
        {
            ProcessClick(sender);
        }

		// Click is a mouseup event
		private void ProcessClick(Object sender)
		{
			if (sender is System.Windows.Forms.PictureBox)
			{
				ImageObject io = pictureBoxToCode[(System.Windows.Forms.PictureBox)sender];

				if(io!=null)
				{
					// Later presses after the first one only close the form.
					if (selected==false)
					{
						selected=true;
						string code = Smiley.Instance.GetCodeByImage(io);
						if (code!=null)
						{
							if (SmileySelected!=null)
							{
								SmileySelected(code);
							}
						}
					}
					// The form closes even when no code matches the image.
					this.Close();
				}
			}
		}
		#endregion

	}
}
