/*
 * Shows a previous/next pair of toolbar items. Clicks on those items raise PreviousClicked and
 * NextClicked. So do the mouse's XButton1 and XButton2 side buttons, pressed over any control
 * passed to AddHandler. Each direction is gated by a flag that SetPreviousEnabled and
 * SetNextEnabled set. Firing either command clears both flags, so the owner must re-enable the
 * directions after handling the event before another one can fire.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.tracking;
using NntpApp.util;
using _nntp=NntpApp.nntp;

namespace NntpApp.controls {
	[IgnoreInTrackingPath]
	public class NavigationButton : UserControl,PreferredWidthControl{
		private static XResource resources=new XResource("Navigation Buttons");
		public event EventHandler PreviousClicked;
		public event EventHandler NextClicked;
		private XToolbarItem buttonPrevious;
		private XToolbarItem buttonNext;
		/// <summary>
		/// These flags gate CmdPrevious and CmdNext. They match the items' Enabled state until a
		/// command fires and clears both flags.
		/// </summary>
		private bool isPrevious=false;
		private bool isNext=false;
		private XToolbar toolbar;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		public NavigationButton() {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// Must run after InitializeComponent, which creates the toolbar that the items are
			// added to.
			InitToolbar();
			WinUtil.InheritBackColor(this,toolbar);
		}
		private void InitToolbar() {
			buttonPrevious=toolbar.AddItem("bPrevious",resources,resources["bPrevious"],Images.ArrowLeftGreen,new EventHandler(buttonPrevious_clicked));
			buttonNext=toolbar.AddItem("bNext",resources,resources["bNext"],Images.ArrowRightGreen,new EventHandler(buttonNext_clicked));
			buttonPrevious.Style=XToolbarStyle.ImageLeft;
			buttonPrevious.Enabled=false;
			buttonNext.Style=XToolbarStyle.ImageRight;
			buttonNext.Enabled=false;
			// Replaces the top margin of 5 set in InitializeComponent.
			toolbar.MarginTop=4;
		}
		/// <summary>
		/// Null is ignored. Registering the same control twice adds the handler twice, but the
		/// second invocation finds the flags already cleared and does nothing.
		/// </summary>
		public void AddHandler(Control control) {
			if (control!=null) {
				control.MouseDown+=new MouseEventHandler(control_MouseDown);
			}
		}
		///
		/// Clean up any resources being used.
		///
		protected override void Dispose( bool disposing ) {
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		public void SetPreviousEnabled(bool enabled) {
			isPrevious=enabled;
			this.buttonPrevious.Enabled=enabled;
			this.toolbar.Invalidate();
		}
		public void SetNextEnabled(bool enabled) {
			isNext=enabled;
			this.buttonNext.Enabled=enabled;
			this.toolbar.Invalidate();
		}
		///
		/// This method is required for Windows Forms designer support.
		/// Do not change the contents of this method with the code editor.
		///
		private void InitializeComponent() {
			this.toolbar = new XToolbar();
			this.SuspendLayout();
			// toolbar
			this.toolbar.BoundsSpacing = 2;
			this.toolbar.Dock = System.Windows.Forms.DockStyle.Right;
			this.toolbar.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.toolbar.ItemSpacing = 10;
			this.toolbar.Location = new System.Drawing.Point(0, 0);
			this.toolbar.MarginBottom = 5;
			this.toolbar.MarginLeft = 10;
			this.toolbar.MarginRight = 10;
			this.toolbar.MarginTop = 5;
			this.toolbar.Name = "toolbar";
			this.toolbar.Size = new System.Drawing.Size(136, 24);
			this.toolbar.TabIndex = 0;
			// NavigationButton
			this.Controls.Add(this.toolbar);
			this.Name = "NavigationButton";
			this.Size = new System.Drawing.Size(136, 24);
			this.ResumeLayout(false);

		}
		private void control_MouseDown(object sender,MouseEventArgs e) {
			if (e.Button==MouseButtons.XButton1) {
				CmdPrevious();
			} else if (e.Button==MouseButtons.XButton2) {
				CmdNext();
			}
		}
		private void buttonPrevious_clicked(object sender,EventArgs e) {
			CmdPrevious();
		}
		private void buttonNext_clicked(object sender,EventArgs e) {
			CmdNext();
		}
		private void CmdPrevious() {
			if (!isPrevious) {
				return;
			}
			// Both flags drop before the event is raised, so any further click or side-button
			// press is ignored until the owner re-enables navigation. Handlers receive null
			// EventArgs.
			isPrevious=false;
			isNext=false;
			if (PreviousClicked!=null) {
				PreviousClicked(this,null);
			}
		}
		private void CmdNext() {
			if (!isNext) {
				return;
			}
			isPrevious=false;
			isNext=false;
			if (NextClicked!=null) {
				NextClicked(this,null);
			}
		}
		public int GetPreferredWidth() {
			return toolbar.GetPreferredWidth();
		}
	}
}
