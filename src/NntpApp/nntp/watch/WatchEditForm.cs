/*
 * Edits one watch in a modal dialog: the query, category, enabled flag, result cap and days until
 * expiry. The constructor fills the controls from the given watch, or from defaults when it is
 * null. OK runs Save, which checks the input, builds an edited copy, rejects a query that
 * duplicates another in m_watches, sends the copy through RpcClient and only then writes it back
 * into m_watch. A caller reads the result through GetWatch. The flags m_saveEnabled and
 * m_saveDefault are set in the constructor and changed in ck_enabled_CheckedChanged; they decide
 * whether Save deletes the old server entry first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using NntpApp.forms;
using NntpApp.nntp.server;
using NntpApp.util;

namespace NntpApp.nntp.watch
{
	//****************************************************************
	public class WatchEditForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Starting values for a new watch, and also the floor applied when a disabled watch is
		/// enabled again.
		/// </summary>
		private const int DEFAULT_MAX_RESULTS = 10;
		private const int DEFAULT_MAX_DAYS = 30;

		/// <summary>
		/// Supplies the title, button and label texts, and the message strings that Save looks up.
		/// </summary>
		private static util.XResource rm = new util.XResource( msgs.mr.MhL );

		//============================================================
		private Watch m_watch;
		/// <summary>
		/// The watches that Save's duplicate check walks. The entry being edited is skipped by
		/// matching WatchID.
		/// </summary>
		private List<Watch> m_watches;
		private int m_days;
		/// <summary>
		/// True only when the dialog opened on an existing watch that was disabled.
		/// </summary>
		private bool m_saveEnabled;
		/// <summary>
		/// When true, Save deletes m_watch's server entry before calling WatchSet.
		/// </summary>
		private bool m_saveDefault;
		private System.Windows.Forms.Button bOK;
		private System.Windows.Forms.Button bCancel;
		private System.Windows.Forms.Label l_query;
		private System.Windows.Forms.Label l_category;
		private System.Windows.Forms.Label l_valid;
		private System.Windows.Forms.Label l_days;
		private System.Windows.Forms.Label l_results;
		private System.Windows.Forms.CheckBox ck_enabled;
		private System.Windows.Forms.TextBox ed_query;
		private System.Windows.Forms.ComboBox ed_category;
		private System.Windows.Forms.NumericUpDown ed_days;
		private System.Windows.Forms.NumericUpDown ed_results;
		private System.ComponentModel.IContainer components = null;

		//============================================================
		public WatchEditForm( Watch watch, List<Watch> watches )
		{
			// m_days stays -1 for a new watch; Save compares it with the spinner to tell whether
			// the user changed the days.
			m_watch = null;
			m_days = -1;

			m_watch = watch;
			m_watches = watches;

			// Closing through Cancel or the title bar reports Cancel. Only bOK_Click switches to
			// OK, and only after Save succeeds.
			this.DialogResult = DialogResult.Cancel;

			InitializeComponent();

			Icon = ZalraDor.forms.ZalraDorForm.AppIcon;
			// Must run before the combo selections below, because ed_category has no items until
			// InitItems fills it.
			InitItems();

			if ( m_watch == null )
			{
				m_watch = new Watch();
				// WatchID 0 marks the watch as new. Save then always resets its expiry, and
				// QueryIsDuplicate skips only other watches with ID 0.
				m_watch.WatchID = 0;
				ed_category.SelectedIndex = 0;
				ed_results.Value = DEFAULT_MAX_RESULTS;
				ed_days.Value = DEFAULT_MAX_DAYS;
				ck_enabled.Checked = true;
				m_saveEnabled = false;
				m_saveDefault = false;
			}
			else
			{
				// An empty category selects the first entry; a code matching no category leaves
				// the combo without a selection, and Save then keeps the stored code.
				if ( StringUtil.IsEmpty( m_watch.Category ) )
				{
					ed_category.SelectedIndex = 0;
				}
				else
				{
					foreach ( ServerCategory cat in ServerCategory.List )
					{
						if ( cat.Code == m_watch.Category )
						{
							// The loop does not stop at a match, so if several categories share a
							// code, the last one wins.
							ed_category.SelectedItem = cat;
						}
					}
				}

				// MaxResults must lie within the spinner's 1..100 range, because NumericUpDown
				// throws when given a value outside it.
				ed_results.Value = m_watch.MaxResults;

				// Days left until expiry, rounded and clamped to the spinner's 1..100 range; an
				// already expired watch shows 1. ValidUntil 2.6 days ahead shows 3.
				m_days = GetDays(); 

				ed_days.Value = m_days;

				ck_enabled.Checked = m_watch.Enabled;
				ed_query.Text = m_watch.QueryStr;

				// m_saveEnabled is set only when editing a disabled watch, so re-enabling it in
				// ck_enabled_CheckedChanged can mark it for delete-and-recreate.
				m_saveEnabled = ! m_watch.Enabled;
				m_saveDefault = false;
			}

			// WatchEditForm_Activated sets the focus again every time the form is activated.
			ed_query.Focus();

			Text = rm.Title;
			// Runs after InitializeComponent so the translated texts replace the designer texts;
			// WatchEditForm_Load later resizes the labels to fit them.
			WinUtil.Translate( rm,
					new Control[]
					{
						l_query, l_category, ck_enabled, 
						l_valid, l_results, l_days
					} );

			bOK.Text = rm.OK;
			bCancel.Text = rm.Cancel;

			WinUtil.InitColors( this );
		} // WatchEditForm

		//============================================================
		public Watch GetWatch()
		{
			// Save updates this object only when it succeeds. For a new watch that was cancelled,
			// this returns the blank Watch built in the constructor.
			return m_watch;
		}

		//============================================================
		private int GetDays()
		{
			TimeSpan span = m_watch.ValidUntil - DateTime.Now;
			int days = (int) Math.Round( span.TotalDays );
			// The clamp uses the spinner's own limits, so GetDays must run after
			// InitializeComponent has set them.
			days = Math.Max( (int) ed_days.Minimum, days );
			days = Math.Min( (int) ed_days.Maximum, days );
			return days;
		} // GetDays

		//============================================================
		private void InitItems()
		{
			foreach ( ServerCategory cat in ServerCategory.List )
			{
				ed_category.Items.Add( cat );
			}
		} // InitItems

		//============================================================
		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		//============================================================
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.bOK = new System.Windows.Forms.Button();
			this.bCancel = new System.Windows.Forms.Button();
			this.l_query = new System.Windows.Forms.Label();
			this.ck_enabled = new System.Windows.Forms.CheckBox();
			this.ed_query = new System.Windows.Forms.TextBox();
			this.ed_category = new System.Windows.Forms.ComboBox();
			this.l_category = new System.Windows.Forms.Label();
			this.ed_days = new System.Windows.Forms.NumericUpDown();
			this.l_valid = new System.Windows.Forms.Label();
			this.ed_results = new System.Windows.Forms.NumericUpDown();
			this.l_days = new System.Windows.Forms.Label();
			this.l_results = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.ed_days)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ed_results)).BeginInit();
			this.SuspendLayout();

			this.bOK.Anchor = ((System.Windows.Forms.AnchorStyles) (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.bOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bOK.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.bOK.Location = new System.Drawing.Point( 322, 186 );
			this.bOK.Name = msgs.mr.jjx;
			this.bOK.TabIndex = 0;
			this.bOK.Text = msgs.mr.jj1;
			this.bOK.Click += new System.EventHandler( bOK_Click );
			this.bCancel.Anchor = ((System.Windows.Forms.AnchorStyles) (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.bCancel.Location = new System.Drawing.Point(402, 186);
			this.bCancel.Name = msgs.mr.jkB;
			this.bCancel.TabIndex = 1;
			this.bCancel.Text = msgs.mr.jkz;
			this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
			this.l_query.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.l_query.Location = new System.Drawing.Point(12, 20);
			this.l_query.Name = msgs.mr.jkT;
			this.l_query.Size = new System.Drawing.Size(72, 23);
			this.l_query.TabIndex = 3;
			this.l_query.Text = msgs.mr.jkf;
			this.ck_enabled.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.ck_enabled.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.ck_enabled.Location = new System.Drawing.Point(16, 100);
			this.ck_enabled.Name = msgs.mr.jlx;
			this.ck_enabled.Size = new System.Drawing.Size(404, 24);
			this.ck_enabled.TabIndex = 4;
			this.ck_enabled.Text = msgs.mr.jlH;
			this.ck_enabled.CheckedChanged += new System.EventHandler(this.ck_enabled_CheckedChanged);
			this.ed_query.Location = new System.Drawing.Point( 92, 16 );
			this.ed_query.Name = msgs.mr.jlY;
			this.ed_query.Size = new System.Drawing.Size(248, 20);
			this.ed_query.TabIndex = 5;
			this.ed_query.Text = "";
			this.ed_category.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ed_category.ItemHeight = 13;
			this.ed_category.Location = new System.Drawing.Point(92, 44);
			this.ed_category.Name = msgs.mr.jmn;
			this.ed_category.Size = new System.Drawing.Size(116, 21);
			this.ed_category.TabIndex = 7;
			this.l_category.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.l_category.Location = new System.Drawing.Point( 12, 48 );
			this.l_category.Name = msgs.mr.jmB;
			this.l_category.Size = new System.Drawing.Size(72, 23);
			this.l_category.TabIndex = 8;
			this.l_category.Text = msgs.mr.jmR;
			this.ed_days.Location = new System.Drawing.Point( 172, 132 );
			this.ed_days.Name = msgs.mr.jnn;
			this.ed_days.Size = new System.Drawing.Size(48, 20);
			this.ed_days.TabIndex = 9;
			this.ed_days.Value = new decimal(new int[] {1, 0, 0, 0});
			this.ed_days.Minimum = new decimal(1);
			this.ed_days.Maximum = new decimal(100);
			this.l_valid.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.l_valid.Location = new System.Drawing.Point( 16, 136 );
			this.l_valid.Name = msgs.mr.jnB;
			this.l_valid.Size = new System.Drawing.Size(148, 23);
			this.l_valid.TabIndex = 10;
			this.l_valid.Text = msgs.mr.jnR;
			this.ed_results.Location = new System.Drawing.Point( 172, 164 );
			this.ed_results.Minimum = new decimal(new int[] {1, 0, 0, 0});
			this.ed_results.Name = msgs.mr.jon;
			this.ed_results.Size = new System.Drawing.Size(48, 20);
			this.ed_results.TabIndex = 11;
			this.ed_results.Value = new decimal(new int[] {1, 0, 0, 0});
			this.ed_results.Maximum = new decimal(100);
			this.l_days.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.l_days.Location = new System.Drawing.Point( 228, 136 );
			this.l_days.Name = msgs.mr.jpB;
			this.l_days.Size = new System.Drawing.Size(80, 23);
			this.l_days.TabIndex = 12;
			this.l_days.Text = msgs.mr.jpR;
			this.l_results.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.l_results.Location = new System.Drawing.Point( 16, 164 );
			this.l_results.Name = msgs.mr.jqb;
			this.l_results.Size = new System.Drawing.Size(140, 36);
			this.l_results.TabIndex = 13;
			this.l_results.Text = msgs.mr.jqr;
			this.AcceptButton = this.bOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.bCancel;
			this.ClientSize = new System.Drawing.Size(486, 216);
			this.Controls.Add(this.ed_results);
			this.Controls.Add(this.l_results);
			this.Controls.Add(this.l_days);
			this.Controls.Add(this.l_valid);
			this.Controls.Add(this.ed_days);
			this.Controls.Add(this.ed_query);
			this.Controls.Add(this.ed_category);
			this.Controls.Add(this.l_category);
			this.Controls.Add(this.ck_enabled);
			this.Controls.Add(this.l_query);
			this.Controls.Add(this.bCancel);
			this.Controls.Add(this.bOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = msgs.mr.iTN;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = msgs.mr.iTh;

			this.Load += new System.EventHandler( WatchEditForm_Load );
			this.Activated += new System.EventHandler( WatchEditForm_Activated );
			((System.ComponentModel.ISupportInitialize) (this.ed_days)).EndInit();
			((System.ComponentModel.ISupportInitialize) (this.ed_results)).EndInit();
			this.ResumeLayout( false );
		} // InitializeComponent
		#endregion

		//============================================================
		private void bCancel_Click( object sender, EventArgs e )
		{
			// The dialog result stays Cancel, as set in the constructor.
			Close();
		}

		//============================================================
		private void bOK_Click( object sender, EventArgs e )
		{
			if ( Save() )
			{
				this.DialogResult = DialogResult.OK;
				// When Save fails, the form stays open so the user can correct the input.
				Close();
			}
		}

		//============================================================
		private void WatchEditForm_Activated( object sender, EventArgs e )
		{
			ed_query.Focus();
		}

		//============================================================
		public bool Save()
		{
			if ( StringUtil.IsEmpty( ed_query.Text ) )
			{
				MessageBox.Show( this,
						rm[msgs.mr.jsf],
						rm[msgs.mr.jsp],
						MessageBoxButtons.OK, MessageBoxIcon.Warning );
				// Returns before any copy is made or the server is called, so nothing changes.
				return false;
			}

			// Edits go to a copy so m_watch stays unchanged if validation or the server call
			// fails.
			Watch watch = new Watch();
			watch.WatchID = m_watch.WatchID;
			watch.Category = m_watch.Category;
			watch.Enabled = m_watch.Enabled;
			watch.MaxResults = m_watch.MaxResults;
			watch.Name = m_watch.Name;
			watch.QueryStr = m_watch.QueryStr;
			watch.ValidUntil = m_watch.ValidUntil;

			watch.QueryStr = ed_query.Text;
			if ( ed_category.SelectedItem != null )
			{
				// With no category selected, the copy keeps the stored code from m_watch.
				watch.Category = ( (ServerCategory) ed_category.SelectedItem ).Code;
			}
			watch.Enabled = ck_enabled.Checked;
			watch.MaxResults = (int) ed_results.Value;
			int days = (int) ed_days.Value;

			// Expiry is reset only for a new watch or when the days value was changed; otherwise
			// the stored ValidUntil is kept, since redisplay rounds it.
			if ( ( watch.WatchID == 0 ) || ( m_days != days ) )
			{
				watch.ValidUntil = DateTime.Now.AddDays( days );
			}

			// The name always follows the query text, so it is never edited separately.
			watch.Name = watch.QueryStr;

			// The check runs on the edited copy and before any server call. For example, "Linux"
			// in the same category as an existing "linux" is rejected.
			if ( QueryIsDuplicate( watch ) )
			{
				MessageBox.Show( this,
						rm[msgs.mr.jrr],
						rm[msgs.mr.jrD],
						MessageBoxButtons.OK, MessageBoxIcon.Information );
				return false;
			}

			try
			{
				using ( RpcClient rc = new RpcClient() )
				{
					// When a disabled watch was re-enabled, the old server entry is deleted before
					// WatchSet stores the new one.
					if ( m_saveDefault && ( m_watch != null ) )
					{
						rc.WatchDelete( m_watch.WatchID );
					}

					rc.WatchSet( watch );
				}

				// The values are copied field by field into the caller's object, so any list
				// holding m_watch sees the saved values.
				m_watch.WatchID = watch.WatchID;
				m_watch.Category = watch.Category;
				m_watch.Enabled = watch.Enabled;
				m_watch.MaxResults = watch.MaxResults;
				m_watch.Name = watch.Name;
				m_watch.QueryStr = watch.QueryStr;
				m_watch.ValidUntil = watch.ValidUntil;
				return true;
			}
			catch ( Exception e )
			{
				// The error is shown and Save returns false, so the dialog stays open with m_watch
				// unchanged.
				ZalraDorUtil.Error( this, e );
				return false;
			}
		} // Save

		//============================================================
        // returns true if duplicate
		private bool QueryIsDuplicate( Watch watch )
		{
			foreach ( Watch w in m_watches )
			{
				// Skips the watch being edited so it does not match itself; a new watch has ID 0.
				if ( w.WatchID == watch.WatchID )
				{
					continue;
				}

				// Duplicate means the same query ignoring case in the same category; the same
				// query in another category is allowed.
				if ( ( w.QueryStr.ToLower() == watch.QueryStr.ToLower() )
						&& ( w.Category == watch.Category ) )
				{
					return true;
				}
			} // for

			return false;
		} // QueryIsDuplicate

		//============================================================
		private void ck_enabled_CheckedChanged( object sender, EventArgs e )
		{
			// For a watch opened disabled: checking the box sets m_saveDefault and raises the
			// values, unchecking clears the mark, and checking again sets it again.
			bool check = ck_enabled.Checked;
			
			// Once marked for delete-and-recreate, only unchecking clears the mark.
			if ( m_saveDefault )
			{
				if ( ! check )
				{
					m_saveDefault = false;
				}

				return;
			}

			// While no delete mark is set, this branch also runs when the box is unchecked, so the
			// values are raised then as well.
			if ( m_saveEnabled )
			{
				if ( check )
				{
					m_saveDefault = true;
				}

				// Re-enabling raises results and days to at least the defaults of 10 and 30;
				// larger values are kept.
				ed_results.Value = Math.Max( DEFAULT_MAX_RESULTS,
						ed_results.Value );

				ed_days.Value = Math.Max( DEFAULT_MAX_DAYS, ed_days.Value );
			}
		}

		//============================================================
		private void WatchEditForm_Load( object sender, EventArgs e )
		{
			// The Graphics object is used to measure translated text for the layout helpers and is
			// disposed at the end of the block.
			using ( Graphics g = CreateGraphics() )
			{
				WinUtil.FixOKCancel( this, bOK, bCancel );
				WinUtil.FixButtons( g, new Button[] { bOK, bCancel } );
				WinUtil.FixLayout( g, l_query );
				WinUtil.FixLayout( g, l_category );
				// Edits are lined up 4 pixels right of the wider label after labels are resized
				// for translated text.
				ed_query.Left = ed_category.Left =
						Math.Max( l_query.Right, l_category.Right ) + 4;

				WinUtil.FixLayout( g, l_valid );
				WinUtil.FixLayout( g, l_results );
				ed_results.Left = ed_days.Left =
						Math.Max( l_valid.Right, l_results.Right ) + 4;

				// Placed after ed_days is moved, so that the days label follows the spinner's new
				// position.
				l_days.Left = ed_days.Right + 4;
			} // using
		} // WatchEditForm_Load
	} // WatchEditForm
} // NntpApp.nntp.watch
