/*
 * Configuration tab where the user picks a SOCKS proxy type, server, port and credentials, and can
 * test the connection in the background. CfgLoad fetches the shared proxy config object and fills
 * the controls and the type combo box; CfgSave validates only when a proxy type is selected,
 * writes the values back into that same object and persists it, so CfgLoad must run first. The
 * test link saves, then starts a TestThread that marshals its status text to the UI thread through
 * Invoke. The tab and thread share a volatile stop flag; CheckStop sets it and drops the thread
 * before saving, before the type is set in code, and on dispose.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.nntp.config;
using NntpApp.nntp.proxy;
using NntpApp.nntp.server;
using NntpApp.util;

namespace ZalraDor.nntp.config
{
	/// <summary>
	/// Summary description for ConfigTabProxy.
	/// </summary>
	public class ConfigTabProxy : NntpApp.config.ConfigTab
	{
		/// <summary>
		/// Static resource lookup, shared by the tab and the nested TestThread, for labels, combo
		/// entries and status messages.
		/// </summary>
		private static XResource rr = new XResource("NntpApp.nntp.config.ConfigTabProxy");

		// config
		private ProxyConfig	m_ProxyConfig = null;
		
		// check
		private TestThread		m_TestThread = null;

		// components
		private System.Windows.Forms.TextBox		m_UsrPwdTextBox;
		private System.Windows.Forms.TextBox		m_ServerTextBox;
		private System.Windows.Forms.TextBox		m_PortTextBox;
		private System.Windows.Forms.TextBox		m_UserTextBox;
		private System.Windows.Forms.Label			m_NoteLabel;
		private System.Windows.Forms.Label			m_ServerLabel;
		private System.Windows.Forms.ComboBox		m_TypeComboBox;
		private System.Windows.Forms.Label			m_PasswordLabel;
		private System.Windows.Forms.Label			m_UserLabel;
		private System.Windows.Forms.Label			m_InfoLabel;
		private System.Windows.Forms.Label			m_TypeLabel;
		private System.Windows.Forms.Label			m_PortLabel;
		private System.Windows.Forms.LinkLabel		m_CheckLinkLabel;
		private System.Windows.Forms.Label			m_StatusLabel;
		
		private System.ComponentModel.IContainer components = null;

		public ConfigTabProxy()
		{
			InitializeComponent();

			// set language
			m_InfoLabel.Text = rr[ "Info" ];
			m_TypeLabel.Text = rr[ "Type" ];
			m_UserLabel.Text = rr[ "User" ];
			m_PasswordLabel.Text = rr[ "Password" ];
			m_ServerLabel.Text = rr[ "Server" ];
			m_PortLabel.Text = rr[ "Port" ];
			m_NoteLabel.Text = rr[ "Note" ];
			m_CheckLinkLabel.Text = rr[ "Check" ];
			// The designer sets LinkArea to (0,0), so it is reset here after translation to make
			// the whole translated text clickable.
			m_CheckLinkLabel.LinkArea = new LinkArea( 0, m_CheckLinkLabel.Text.Length );
		}
		
		/// <summary>
		/// reads the configuration and fills the controls in
		/// </summary>
		public override void CfgLoad()
		{
		
			// read config
			m_ProxyConfig = AppConfig.Instance.ProxyConfig;

			// fill control in
			m_ServerTextBox.Text = m_ProxyConfig.ProxyServer;
			m_PortTextBox.Text = m_ProxyConfig.ProxyPort.ToString();
			m_UserTextBox.Text = m_ProxyConfig.ProxyLogin;
			m_UsrPwdTextBox.Text = m_ProxyConfig.ProxyPassword;

			// translate combobox
			m_TypeComboBox.Items.Add( new ComboBoxTypeItem(ProxyType.NoProxy, rr.GetString("None") ) );
			// Entries are added in the order None, Socks4, Socks5, Socks5Auth; SetComboBoxType
			// then selects the one matching the stored type.
			m_TypeComboBox.Items.Add( new ComboBoxTypeItem(ProxyType.Socks4, rr.GetString("Socks4") ) );
			m_TypeComboBox.Items.Add( new ComboBoxTypeItem(ProxyType.Socks5, rr.GetString("Socks5") ) );
			m_TypeComboBox.Items.Add( new ComboBoxTypeItem(ProxyType.Socks5Auth, rr.GetString("Socks5Auth") ) );

			// set combobox
			SetComboBoxType( m_ProxyConfig.ProxyType );

			// set enable/disable
			UpdateEnableDisable();
		}
		
		/// <summary>
		/// validates the configuration and saves it
		/// </summary>
		public override void CfgSave()
		{
			// stop check
			CheckStop();
			
			// get new type
			ProxyType nType = GetComboBoxType();

			// validate, when proxy type is ON
			if ( nType == ProxyType.Socks4 || nType == ProxyType.Socks5 || nType == ProxyType.Socks5Auth )
			{
				// Validation runs only for SOCKS types; with NoProxy an empty server or port is
				// accepted.
				if ( StringUtil.IsEmpty(m_ServerTextBox.Text) )
					throw new ConfigException( rr.GetString("ErrorEmptyServer"), m_ServerTextBox );
				// The -1 default makes non-numeric text fail the range check, e.g. "abc" gives -1
				// and "70000" exceeds 65535, both rejected, while "1080" passes.
				int nPort = StringUtil.ToInt( m_PortTextBox.Text, -1 );
				if ( nPort <= 0 || nPort > 65535 )
					throw new ConfigException( rr.GetString("ErrorEmptyPort"), m_PortTextBox );
			}
				
			// save configuration
			m_ProxyConfig.ProxyType = nType;
			// The fields are written even for NoProxy, so values typed earlier are kept while the
			// fields are disabled.
			m_ProxyConfig.ProxyLogin = m_UserTextBox.Text;
			m_ProxyConfig.ProxyPassword = m_UsrPwdTextBox.Text;
			m_ProxyConfig.ProxyServer = m_ServerTextBox.Text;
			// For SOCKS types the check above has already accepted the number, so the 1080
			// fallback only applies to non-numeric text under NoProxy.
			m_ProxyConfig.ProxyPort = StringUtil.ToInt(m_PortTextBox.Text,1080);

			// save
			AppConfig.Instance.SaveProxyConfig();
		}

		/// <summary>
		/// signalled when a new tab page gets switched to - default implementation
		/// saves configuration
		/// </summary>
		public override void CfgSwitch()
		{
			// Switching tabs saves, so a ConfigException from validation reaches the caller of
			// CfgSwitch.
			CfgSave();
		}

		#region Windows.Forms stuff

		/// <summary>
		/// dipose handler
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Raises the worker's stop flag first; the worker checks IsDisposed before every
			// Invoke.
			CheckStop();
			if( disposing )
			{
				if( components != null )
					components.Dispose();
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
			this.m_UsrPwdTextBox = new System.Windows.Forms.TextBox();
			this.m_ServerTextBox = new System.Windows.Forms.TextBox();
			this.m_PortTextBox = new System.Windows.Forms.TextBox();
			this.m_UserTextBox = new System.Windows.Forms.TextBox();
			this.m_NoteLabel = new System.Windows.Forms.Label();
			this.m_TypeLabel = new System.Windows.Forms.Label();
			this.m_TypeComboBox = new System.Windows.Forms.ComboBox();
			this.m_InfoLabel = new System.Windows.Forms.Label();
			this.m_PasswordLabel = new System.Windows.Forms.Label();
			this.m_ServerLabel = new System.Windows.Forms.Label();
			this.m_UserLabel = new System.Windows.Forms.Label();
			this.m_PortLabel = new System.Windows.Forms.Label();
			this.m_CheckLinkLabel = new System.Windows.Forms.LinkLabel();
			this.m_StatusLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// m_UsrPwdTextBox
			// 
			this.m_UsrPwdTextBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.m_UsrPwdTextBox.Location = new System.Drawing.Point( 88, 208 );
			this.m_UsrPwdTextBox.Name = "m_UsrPwdTextBox";
			this.m_UsrPwdTextBox.PasswordChar = '*';
			this.m_UsrPwdTextBox.Size = new System.Drawing.Size(168, 20);
			this.m_UsrPwdTextBox.TabIndex = 5;
			this.m_UsrPwdTextBox.UseSystemPasswordChar = true;
			// 
			// m_ServerTextBox
			// 
			this.m_ServerTextBox.Location = new System.Drawing.Point( 24, 104 );
			this.m_ServerTextBox.Name = "m_ServerTextBox";
			this.m_ServerTextBox.Size = new System.Drawing.Size(168, 20);
			this.m_ServerTextBox.TabIndex = 2;
			// 
			// m_PortTextBox
			// 
			this.m_PortTextBox.Location = new System.Drawing.Point( 200, 104 );
			this.m_PortTextBox.Name = "m_PortTextBox";
			this.m_PortTextBox.Size = new System.Drawing.Size(56, 20);
			this.m_PortTextBox.TabIndex = 3;
			// 
			// m_UserTextBox
			// 
			this.m_UserTextBox.Location = new System.Drawing.Point( 88, 184 );
			this.m_UserTextBox.Name = "m_UserTextBox";
			this.m_UserTextBox.Size = new System.Drawing.Size(168, 20);
			this.m_UserTextBox.TabIndex = 4;
			// 
			// m_NoteLabel
			// 
			this.m_NoteLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.m_NoteLabel.Location = new System.Drawing.Point( 24, 152 );
			this.m_NoteLabel.Name = "m_NoteLabel";
			this.m_NoteLabel.Size = new System.Drawing.Size(504, 23);
			this.m_NoteLabel.TabIndex = 21;
			this.m_NoteLabel.Text = "Hinweis";
			// 
			// m_TypeLabel
			// 
			this.m_TypeLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.m_TypeLabel.Location = new System.Drawing.Point( 264, 104 );
			this.m_TypeLabel.Name = "m_TypeLabel";
			this.m_TypeLabel.Size = new System.Drawing.Size(264, 23);
			this.m_TypeLabel.TabIndex = 20;
			this.m_TypeLabel.Text = "Type";
			this.m_TypeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_TypeComboBox
			// 
			this.m_TypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_TypeComboBox.ItemHeight = 13;
			this.m_TypeComboBox.Location = new System.Drawing.Point(24, 48);
			this.m_TypeComboBox.Name = "m_TypeComboBox";
			this.m_TypeComboBox.Size = new System.Drawing.Size(128, 21);
			this.m_TypeComboBox.TabIndex = 1;
			this.m_TypeComboBox.SelectedIndexChanged += new EventHandler(this.OnSelChanged_m_TypeComboBox);
			// 
			// m_InfoLabel
			// 
			this.m_InfoLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.m_InfoLabel.Location = new System.Drawing.Point( 24, 32 );
			this.m_InfoLabel.Name = "m_InfoLabel";
			this.m_InfoLabel.Size = new System.Drawing.Size(336, 16);
			this.m_InfoLabel.TabIndex = 10;
			this.m_InfoLabel.Text = "Info";
			// 
			// m_PasswordLabel
			// 
			this.m_PasswordLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.m_PasswordLabel.Location = new System.Drawing.Point( 24, 208 );
			this.m_PasswordLabel.Name = "m_PasswordLabel";
			this.m_PasswordLabel.Size = new System.Drawing.Size(64, 23);
			this.m_PasswordLabel.TabIndex = 19;
			this.m_PasswordLabel.Text = "Password";
			this.m_PasswordLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_ServerLabel
			// 
			this.m_ServerLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.m_ServerLabel.Location = new System.Drawing.Point( 24, 88 );
			this.m_ServerLabel.Name = "m_ServerLabel";
			this.m_ServerLabel.Size = new System.Drawing.Size(144, 16);
			this.m_ServerLabel.TabIndex = 12;
			this.m_ServerLabel.Text = "Server";
			// 
			// m_UserLabel
			// 
			this.m_UserLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.m_UserLabel.Location = new System.Drawing.Point( 24, 184 );
			this.m_UserLabel.Name = "m_UserLabel";
			this.m_UserLabel.Size = new System.Drawing.Size(64, 23);
			this.m_UserLabel.TabIndex = 18;
			this.m_UserLabel.Text = "User";
			this.m_UserLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_PortLabel
			// 
			this.m_PortLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.m_PortLabel.Location = new System.Drawing.Point( 196, 88 );
			this.m_PortLabel.Name = "m_PortLabel";
			this.m_PortLabel.Size = new System.Drawing.Size(72, 16);
			this.m_PortLabel.TabIndex = 14;
			this.m_PortLabel.Text = "Port";
			// 
			// m_CheckLinkLabel
			// 
			this.m_CheckLinkLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.m_CheckLinkLabel.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
			this.m_CheckLinkLabel.LinkColor = System.Drawing.Color.DarkBlue;
			this.m_CheckLinkLabel.Location = new System.Drawing.Point(24, 256);
			this.m_CheckLinkLabel.Name = "m_CheckLinkLabel";
			this.m_CheckLinkLabel.Size = new System.Drawing.Size(144, 23);
			this.m_CheckLinkLabel.TabIndex = 6;
			this.m_CheckLinkLabel.Text = "Verbindung testen";
			this.m_CheckLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnClick_TestLink);
			// 
			// m_StatusLabel
			// 
			this.m_StatusLabel.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)); 
			this.m_StatusLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.m_StatusLabel.Location = new System.Drawing.Point( 140, 256 );
			this.m_StatusLabel.Name = "m_StatusLabel";
			this.m_StatusLabel.Size = new System.Drawing.Size(420, 64);
			this.m_StatusLabel.TabIndex = 0;
			// 
			// ConfigTabProxy
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
              this.m_StatusLabel,
																		this.m_CheckLinkLabel,
																		this.m_UsrPwdTextBox,
																		this.m_ServerTextBox,
																		this.m_PortTextBox,
																		this.m_UserTextBox,
																		this.m_NoteLabel,
																		this.m_TypeLabel,
																		this.m_TypeComboBox,
																		this.m_PasswordLabel,
																		this.m_ServerLabel,
																		this.m_UserLabel,
																		this.m_PortLabel,
																		this.m_InfoLabel} );
			this.Name = "ConfigTabProxy";
			this.Load += new EventHandler(this.OnLoad_ConfigTabProxy);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// set enabling of several control parts
		/// </summary>
		private void UpdateEnableDisable()
		{
			// The type checks are independent ifs, and NoProxy disables all four fields.
			ProxyType nType = GetComboBoxType();
			if ( nType == ProxyType.NoProxy )
			{
				m_ServerTextBox.Enabled = false;
				m_PortTextBox.Enabled = false;
				m_UserTextBox.Enabled = false;
				m_UsrPwdTextBox.Enabled = false;
			}
			if ( nType == ProxyType.Socks4 )
			{
				m_ServerTextBox.Enabled = true;
				m_PortTextBox.Enabled = true;
				m_UserTextBox.Enabled = true;
				// Socks4 enables the user name but not the password; both Socks5 types enable all
				// four fields.
				m_UsrPwdTextBox.Enabled = false;
			}
			if ( nType == ProxyType.Socks5 )
			{
				m_ServerTextBox.Enabled = true;
				m_PortTextBox.Enabled = true;
				m_UserTextBox.Enabled = true;
				m_UsrPwdTextBox.Enabled = true;
			}
			if ( nType == ProxyType.Socks5Auth )
			{
				m_ServerTextBox.Enabled = true;
				m_PortTextBox.Enabled = true;
				m_UserTextBox.Enabled = true;
				m_UsrPwdTextBox.Enabled = true;
			}
		}

		/// <summary>
		/// get type from combobox
		/// </summary>
		private ProxyType GetComboBoxType()
		{
			// Needs a selected item: with none, SelectedItem is null and the cast result cannot be
			// dereferenced, so CfgLoad must find a matching type.
			return ((ComboBoxTypeItem)m_TypeComboBox.SelectedItem).Type;
		}

		/// <summary>
		/// set type in combobox
		/// </summary>
		private void SetComboBoxType( ProxyType aType )
		{
			// A running test is stopped because its settings are about to change.
			CheckStop();
			foreach ( ComboBoxTypeItem lItem in m_TypeComboBox.Items )
			{
				// With no match the selection stays unchanged; a match fires SelectedIndexChanged,
				// which calls UpdateEnableDisable.
				if ( lItem.Type == aType )
					m_TypeComboBox.SelectedItem = lItem;
			}	
		}

		private void OnSelChanged_m_TypeComboBox(object sender, EventArgs e)
		{
			UpdateEnableDisable();
		}
        
		/// <summary>
		/// event handler for test link
		/// </summary>
		private void OnClick_TestLink(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try 
			{
				// Saving first means the test uses the values on screen; a validation error is
				// shown in a message box and no test starts.
				CfgSave();
			}
			catch (Exception ex)
			{
				MessageBox.Show( this, ex.Message, "CheckConfig" );
				return;
			}

			// start test
			CheckStop();
			// The constructor starts the worker at once.
			m_TestThread = new TestThread(this);
		}

		/// <summary>
		/// stops a check thread
		/// </summary>
		private void CheckStop()
		{
			if ( m_TestThread != null )
			{
				// The status is cleared on the UI thread; the worker only notices the flag at its
				// IsStopped checks, so it may still be running for a while.
				SetStatus( "", false );
				m_TestThread.Stop();
				m_TestThread = null;
			}
		}
		
		/// <summary>
		/// set status text
		/// </summary>
		private void SetStatus( string aStatus, bool anError )
		{
			// Errors show in dark red and other messages in the normal control text color.
			m_StatusLabel.ForeColor = !anError ? SystemColors.ControlText : Color.DarkRed;
			m_StatusLabel.Text = aStatus;
			// Refresh repaints at once instead of waiting for the next paint message.
			m_StatusLabel.Refresh();
		}

		/// <summary>
		/// this is run after the form is completed loaded
		/// </summary>
		private void OnLoad_ConfigTabProxy(object sender, EventArgs e)
		{			
            using (Graphics graphics = CreateGraphics())
			{
				WinUtil.FixLayout( graphics, m_PasswordLabel );
				WinUtil.FixLayout( graphics, m_UserLabel );
				// move textfield
				int nActLeft = Math.Max( Math.Max(m_UserTextBox.Left, m_PasswordLabel.Right+4), m_UserLabel.Right+4);
				m_UsrPwdTextBox.Left = nActLeft;
				m_UserTextBox.Left = nActLeft;
			}
		}

		#endregion

		#region ComboBoxTypeItem class

		/// <summary>
		/// combobox entry holding a proxy type and its display text
		/// </summary>
		private class ComboBoxTypeItem
		{
			/// <summary>
			/// The public Type is read by GetComboBoxType and SetComboBoxType, while ToString
			/// supplies the text the combo box shows.
			/// </summary>
			public ProxyType Type;
			private string m_Text;

			/// <summary>
			/// contructor
			/// </summary>
			public ComboBoxTypeItem( ProxyType aType, string aText )
			{
				Type = aType;
				m_Text = aText;
			}

			/// <summary>
			/// returns the display text
			/// </summary>
			public override string ToString()
			{
				return m_Text;
			}
		}
		#endregion
			
		#region TestThread class

		/// <summary>
		/// backgournd thread for testing connection
		/// </summary>
		class TestThread
		{
			private ConfigTabProxy m_Parent = null;
			/// <summary>
			/// Volatile so the worker sees the stop flag written by the UI thread.
			/// </summary>
			private volatile bool m_Stop = false;

			/// <summary>
			/// contructor
			/// </summary>
			public TestThread( ConfigTabProxy aParent )
			{
				m_Parent = aParent;
				// Through the ThreadMain delegate the started thread keeps this object, and so the
				// parent tab, reachable.
				ThreadUtil.StartThread( "ProxyTest", new System.Threading.ThreadStart( ThreadMain ) );
			}

			/// <summary>
			/// sets stop event
			/// </summary>
			public void Stop()
			{
				m_Stop = true;
			}

			/// <summary>
			/// thread main entry point
			/// </summary>
			private void ThreadMain()
			{
				RpcClient.TestResultEnum result;
                
				// set language of the app
				try
				{
					if ( IsStopped() ) 
						return;

					// The language is set on this worker thread because the rr lookups below run
					// here.
					NntpApp.Program.SetLanguage();

					// show TEST...
					SetStatus( rr["Testing"], false );

					// for NZB-Service?
					bool bNzbService = AppConfig.Instance.IsAccountConfigured;						
					// With an account configured the default RpcClient is tested; otherwise the
					// Zalrador server type is tested.
					if ( bNzbService )
					{
						using ( RpcClient client = new RpcClient() )
						{
							result = client.Test();
						}
					}
					else
					{					
						// no username and password configured - test if we can talk to zalrador
						using ( RpcClient client = new RpcClient(RpcClient.ServerType.Zalrador) )
						{
							result = client.Test();
						}	
					}

					if ( IsStopped() ) 
						return;

					// try with zalrador
					if ( !bNzbService && result == RpcClient.TestResultEnum.Success )
						result = RpcClient.TestResultEnum.SuccessOnlyWithZalraDor;

					// success
					if ( result == RpcClient.TestResultEnum.Success ) 
						SetStatus( ConfigTabProxy.rr.TranslateAppName( ConfigTabProxy.rr.GetString("Success"), false ), false );

					// error
					else if ( result == RpcClient.TestResultEnum.Error )
						SetStatus( ConfigTabProxy.rr.GetString("Failed"), true );

					// need zalrador
					else if ( result == RpcClient.TestResultEnum.SuccessOnlyWithZalraDor )
						SetStatus( ConfigTabProxy.rr.GetString("SuccessNeedZalraDor"), false );
					// Any other result value leaves the "Testing" text in place.
					return;
				}

				// error
				catch ( Exception ex )
				{
					if ( IsStopped() ) 
						return;
					// The localized failure text is followed by the exception message on a new
					// line.
					SetStatus( ConfigTabProxy.rr.GetString("Failed") + "\r\n" + ex.Message, true );
				}

				// clear status
				finally 
				{
					// After a stop, the status is cleared whichever path left the try block.
					if ( IsStopped() ) 
						SetStatus( "", false );
				}	
			}
			
			/// <summary>
			/// set status text
			/// </summary>
			private void SetStatus( string aStatus, bool anError )
			{
				// Exceptions from Invoke are swallowed, e.g. when the control is disposed between
				// the IsDisposed check and the call.
				try 
				{
					// Once stopped, any status the worker posts is blanked.
					if ( IsStopped() )
						aStatus = "";
					// display status message only when thread
					// wasn't disposed in main thread - then thread could
					// be working on invalid c# pointers which cause exceptions
					if ( !m_Parent.IsDisposed )
						m_Parent.Invoke( new SetResult(m_Parent.SetStatus), new object[] {aStatus, anError});
				} 
				catch ( Exception ) 
				{
				}
			}

			/// <summary>
			/// returns true whether the thread should be terminated/aborted
			/// </summary>
			private bool IsStopped()
			{
				// Stopping only takes effect at these checks; a client.Test call that is running
				// is not interrupted.
				return m_Stop;
			}

			/// <summary>
			/// Used to retrieve results from a background thread
			/// </summary>
			delegate void SetResult( string status, bool isError );
		}
		#endregion

	}
}
