using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using NntpApp.nntp;
using NntpApp.nntp.autodl;
using NntpApp.nntp.bookmark;
using NntpApp.nntp.server;
using NntpApp.util;
using NntpApp.controls;
using NntpApp.wizard;

namespace NntpApp.forms
{
	/// <summary>
	/// toolbar with the actions for the selected threads.
	/// </summary>
	public class ThreadButtonBar : UserControl
	{		
		/// <summary>
		/// Shared by all instances; keys such as "cbDownloadWizard.Text" must exist in this
		/// resource.
		/// </summary>
		private static XResource resources = new XResource("nntpapp.Resources.strings-ThreadButtonBar.txt");

		private bool        cbDownloadWizard_enabled = false;
		private List<Garnefen>  cbDownloadWizard_threads = new List<Garnefen>();
		private Garnefen        currentGarnefen = null;

		private XToolbar toolbar;
		private System.ComponentModel.IContainer components = null;
		private XToolbarItem button1;
		private XToolbarItem button2;
		private XToolbarItem button4;
		private XToolbarItem button3;

		/// <summary>
		/// A thread counts as downloadable when its own IsDownloadWizardEnabled returns true; used
		/// to enable the download button when any selected thread qualifies.
		/// </summary>
		private static ListUtil.TestItemDlg<Garnefen> IsThreadDownloadable = delegate(Garnefen thread) {
			return thread.IsDownloadWizardEnabled();
		};

		/// <summary>
		/// constructor.
		/// </summary>
		public ThreadButtonBar()
		{
			InitializeComponent();
			// Runs after InitializeComponent because AddItem needs the toolbar created there.
			createMenubar();
		}

		/// <summary>
		/// creates the toolbar items.
		/// </summary>
		private void createMenubar() {
			button1 = toolbar.AddItem(resources["cbDownloadWizard.Text"], Images.Documents, new EventHandler(button1_Click));
			// Every button starts disabled until SetThreads is called with a selection.
			button1.Enabled = false;
			button2 = toolbar.AddItem(resources["cbViewComments.Text"], Images.Comments, new EventHandler(button2_Click));
			button2.Enabled = false;
			button4 = toolbar.AddItem(resources["cbAutomaticDownload.Text"], Images.MagicWand, new EventHandler(button4_Click));
			button4.Enabled = false;
			button3 = toolbar.AddItem(resources["cbPreview.Text"], Images.MediaPlay, new EventHandler(button3_Click));
			button3.Enabled = false;

			// Applied after all items are added so the default toolbar setup covers all four
			// buttons.
			GraphicsUtil.InitDefaultToolbar(toolbar);
		}

		#region public GUI operations
		/// <summary>
		/// set the thread.
		/// </summary>
		public void SetThread(Garnefen garnefen) {						
			// A null garnefen becomes an empty list, which clears the selection and disables
			// every button.
			List<Garnefen> items = new List<Garnefen>();
			if (garnefen != null) {
				items.Add(garnefen);
			}
			SetThreads(items);
		}

		/// <summary>
		/// set the threads
		/// </summary>
		public void SetThreads(List<Garnefen> threads) {
			// Threads must not be null. The first thread becomes the current one for the
			// single-item actions.
			if (threads.Count == 0) {
				currentGarnefen = null;
			} else {
				currentGarnefen = threads[0];
			}
			// The list is stored, not copied, so changes the caller makes later show up in
			// button4_Click.
			this.cbDownloadWizard_threads = threads;
			
			// The download button is enabled when any selected thread qualifies, even with several
			// selected.
			bool isDownloadWizardEnabled = ListUtil.ContainsAny(threads, IsThreadDownloadable);
			bool hasSingleFile = threads.Count == 1;
			
			this.button1.Enabled = hasSingleFile;
			this.button4.Enabled = isDownloadWizardEnabled;
			// currentGarnefen is non-null whenever hasSingleFile is true, so short-circuiting
			// prevents a null access. IDs of zero or below disable comments and preview.
			this.button2.Enabled = hasSingleFile && currentGarnefen.GarnefenID > 0;
			this.button3.Enabled = hasSingleFile && currentGarnefen.GarnefenID > 0;

			this.cbDownloadWizard_enabled = isDownloadWizardEnabled;
			// Repaints the toolbar so the new enabled states show at once.
			this.toolbar.Invalidate();
		}		
		#endregion
		
		private void button1_Click(Object sender, EventArgs e) {
			if (currentGarnefen != null) {
				ZalraDorUtil.OpenGarnefen(ZalraDor.forms.ZalraDorForm.Instance, currentGarnefen, false, true);
			}
		}

		private void button4_Click(Object sender, EventArgs e) {
			if (cbDownloadWizard_threads.Count >= 1) {
				
				// The account check is skipped only when every selected garnefen is an upload;
				// otherwise an unconfigured account aborts the action.
				if (!NntpUtil.OnlyUploadGarnefens(cbDownloadWizard_threads)) {
					if (!AppCommandsWindows.Instance.CheckAccountConfigured()) {
						return;
					}
				}

                if (cbDownloadWizard_threads.Count == 1) {
					ZalraDorUtil.OpenGarnefen(this.ParentForm, cbDownloadWizard_threads[0], GarnefenView.DownloadWizard);
                } else {
					// Passes a copy so later SetThreads calls do not change the list the open form
					// holds.
					DownloadWizardSelectForm newForm = new DownloadWizardSelectForm(new List<Garnefen>(cbDownloadWizard_threads));
					newForm.Show();					
                }
			}
		}

		private void button2_Click(Object sender, EventArgs e) {
			// This repeats the enablement rule as a guard, since the click can still arrive after
			// the state has changed.
			if (currentGarnefen != null && currentGarnefen.GarnefenID != 0) {
				ZalraDorUtil.OpenGarnefen(this, currentGarnefen, GarnefenView.Comments);
			}
		}

		private void button3_Click(Object sender, EventArgs e) {
			if (currentGarnefen != null && currentGarnefen.GarnefenID != 0) {
				// Upload garnefens can be previewed without a configured account.
				if (!currentGarnefen.FlagUpload) {
					if (!AppCommandsWindows.Instance.CheckAccountConfigured()) {
						return;
					}
				}
				AppCommandsWindows.Instance.DoGarnefenPreview(currentGarnefen.GarnefenID, currentGarnefen.Newsgroup);
			}
		}

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.toolbar = new NntpApp.controls.XToolbar();
			this.SuspendLayout();
			// 
			// toolbar
			// 
			this.toolbar.BackColor = System.Drawing.SystemColors.Control;
			this.toolbar.BoundsSpacing = 2;
			this.toolbar.Dock = System.Windows.Forms.DockStyle.Fill;
			this.toolbar.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.toolbar.ItemSpacing = 10;
			this.toolbar.Location = new System.Drawing.Point(0, 0);
			this.toolbar.MarginBottom = 5;
			this.toolbar.MarginLeft = 10;
			this.toolbar.MarginRight = 10;
			this.toolbar.MarginTop = 5;
			this.toolbar.Name = "toolbar";
			this.toolbar.Size = new System.Drawing.Size(824, 36);
			this.toolbar.TabIndex = 0;
			// 
			// ThreadButtonBar
			// 
			this.Controls.Add(this.toolbar);
			this.Name = "ThreadButtonBar";
			this.Size = new System.Drawing.Size(824, 36);
			this.ResumeLayout(false);

		}
		#endregion

	} 

}
