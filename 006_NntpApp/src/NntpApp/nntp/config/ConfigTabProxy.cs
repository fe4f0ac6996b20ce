/*
 * Edits and tests the application's proxy settings as a configuration tab. CfgLoad copies the
 * shared ProxyConfig into the text boxes and fills the connection-type list, and CfgSave validates
 * the fields and writes them back through AppConfig. Clicking the test link saves first, then
 * starts a TestThread that runs an RpcClient test off the UI thread and posts its result to
 * LabelTestResult through Invoke. KillTestThread only raises a flag, so an abandoned test may
 * finish its call, but its output is blanked instead of shown.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;
using NntpApp.nntp;
using NntpApp.nntp.proxy;
using NntpApp.nntp.server;
using NntpApp.util;

namespace NntpApp.nntp.config
{
	public class ConfigTabProxy : ConfigTab
	{
		static XResource xr = new XResource("NntpApp.nntp.config.ConfigTabProxy");

		/// <summary>
		/// Set by CfgLoad; CfgSave writes into it, so CfgLoad must run before any save or test.
		/// </summary>
		ProxyConfig pc;
		/// <summary>
		/// At most one test is tracked; a new test or a save first signals the previous one to
		/// stop.
		/// </summary>
		TestThread testThread;
		TextBox		ProxyPasswordTextBox;
		TextBox		ProxyServerTextBox;
		TextBox		ProxyPortTextBox;
		TextBox		ProxyLoginTextBox;
		Label		LabelDefaultText;
		Label		LabelPortAndNumber;
		ComboBox	ConnTypeCombo;
		Label		LabelServerAndDomain;
		Label		LabelServerOrFqdn;
		Label		LabelDomainOrPath;
		Label		LabelLogin;
		Label		LabelPassword;
		LinkLabel	LinkLabelTest;
		Label		LabelTestResult;
		IContainer components = null;

		public ConfigTabProxy()
		{
			testThread = null;
			this.components = null;

			InitializeComponent();
			this.LabelServerAndDomain.Text = xr[0];
			this.LabelServerOrFqdn.Text = xr[1];
			this.LabelDomainOrPath.Text = xr[2];
			this.LabelLogin.Text = xr[3];
			this.LabelPassword.Text = xr[4];
			this.LabelPortAndNumber.Text = xr[5];
			this.LabelDefaultText.Text = xr[6];
			this.LinkLabelTest.Text = xr[7];
			// InitializeComponent leaves the link area empty, so it is widened here to cover the
			// whole replaced text.
			this.LinkLabelTest.LinkArea = new LinkArea(0, this.LinkLabelTest.Text.Length);
		}

		
		override public void CfgLoad()
		{
			pc = AppConfig.Instance.ProxyConfig; 
			
			this.ProxyServerTextBox.Text = pc.ProxyServer;
			this.ProxyPortTextBox.Text = pc.ProxyPort.ToString();
			this.ProxyLoginTextBox.Text = pc.ProxyLogin;
			this.ProxyPasswordTextBox.Text = pc.ProxyPassword;
			this.ConnTypeCombo.Items.Add(new ConnTypeComboItem(ProxyType.Direct, xr.GetString(20)));
			this.ConnTypeCombo.Items.Add(new ConnTypeComboItem(ProxyType.Socks4, xr.GetString(21)));
			this.ConnTypeCombo.Items.Add(new ConnTypeComboItem(ProxyType.Socks5, xr.GetString(22)));
			this.ConnTypeCombo.Items.Add(new ConnTypeComboItem(ProxyType.HttpConnect, xr.GetString(23)));
			// If no item matches the stored type, nothing gets selected, and the GetConnType call
			// in UpdateConnTypeFields then fails on a null item.
			this.SelectConnType(pc.ProxyType);
			
			this.UpdateConnTypeFields();
		}


		override public void CfgSave()
		{
			KillTestThread();

			ProxyType no = GetConnType();

			// Server and port are checked only for proxy types. For example, port text "8080"
			// passes, while "0", "70000" or "abc" (parsed as -1) raise a ConfigException that
			// points at the port box.
			if (no == ProxyType.Socks4 || no == ProxyType.Socks5 || no == ProxyType.HttpConnect)
			{
				if (StringUtil.IsEmpty(this.ProxyServerTextBox.Text))
				{
					throw new ConfigException(xr.GetString(24), this.ProxyServerTextBox);
				}

				int port = StringUtil.ToInt(this.ProxyPortTextBox.Text, -1);
				if (port <= 0 || port > 65535)
				{
					throw new ConfigException(xr.GetString(25), this.ProxyPortTextBox);
				}
			}
			pc.ProxyType = no;
			pc.ProxyLogin = this.ProxyLoginTextBox.Text;
			pc.ProxyPassword = this.ProxyPasswordTextBox.Text;
			pc.ProxyServer = this.ProxyServerTextBox.Text;
			// For Direct, an empty or non-numeric port box is not rejected and is saved as 1080.
			pc.ProxyPort = StringUtil.ToInt(this.ProxyPortTextBox.Text, 1080);

			AppConfig.Instance.SaveProxyConfig();
		}


		override public void CfgSwitch()
		{
			CfgSave();
		}


		protected override void Dispose(bool disposing)
		{
			// Signals the worker before teardown so it stops posting results to this control.
			KillTestThread();
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}


		private void InitializeComponent()
		{
			ProxyPasswordTextBox = new TextBox();
			ProxyServerTextBox = new TextBox();
			ProxyPortTextBox = new TextBox();
			ProxyLoginTextBox = new TextBox();
			LabelDefaultText = new Label();
			LabelPortAndNumber = new Label();
			ConnTypeCombo = new ComboBox();
			LabelServerAndDomain = new Label();
			LabelServerOrFqdn = new Label();
			LabelDomainOrPath = new Label();
			LabelLogin = new Label();
			LabelPassword = new Label();
			LinkLabelTest = new LinkLabel();
			LabelTestResult = new Label();

			this.SuspendLayout();

			//
			// ProxyPasswordTextBox
			//
			this.ProxyPasswordTextBox.ImeMode = ImeMode.NoControl;
			this.ProxyPasswordTextBox.Location = new Point(88, 208);
			this.ProxyPasswordTextBox.Name = "ProxyPasswordTextBox";
			this.ProxyPasswordTextBox.PasswordChar = '*';
			this.ProxyPasswordTextBox.Size = new Size(168, 20);
			this.ProxyPasswordTextBox.TabIndex = 5;
			this.ProxyPasswordTextBox.UseSystemPasswordChar = true;

			//
			// ProxyServerTextBox
			//
			this.ProxyServerTextBox.Location = new Point(24, 104);
			this.ProxyServerTextBox.Name = "ProxyServerTextBox";
			this.ProxyServerTextBox.Size = new Size(168, 20);
			this.ProxyServerTextBox.TabIndex = 2;

			//
			// ProxyPortTextBox
			//
			this.ProxyPortTextBox.Location = new Point(200, 104);
			this.ProxyPortTextBox.Name = "ProxyPortTextBox";
			this.ProxyPortTextBox.Size = new Size(56, 20);
			this.ProxyPortTextBox.TabIndex = 3;

			//
			// ProxyLoginTextBox
			//
			this.ProxyLoginTextBox.Location = new Point(88, 184);
			this.ProxyLoginTextBox.Name = "ProxyLoginTextBox";
			this.ProxyLoginTextBox.Size = new Size(168, 20);
			this.ProxyLoginTextBox.TabIndex = 4;

			//
			// LabelDefaultText
			//
			this.LabelDefaultText.ImeMode = ImeMode.NoControl;
			this.LabelDefaultText.Location = new Point(24, 152);
			this.LabelDefaultText.Name = "LabelDefaultText";
			this.LabelDefaultText.Size = new Size(504, 23);
			this.LabelDefaultText.TabIndex = 21;
			this.LabelDefaultText.Text = xr[30];

			//
			// LabelPortAndNumber
			//
			this.LabelPortAndNumber.ImeMode = ImeMode.NoControl;
			this.LabelPortAndNumber.Location = new Point(264, 104);
			this.LabelPortAndNumber.Name = "LabelPortAndNumber";
			this.LabelPortAndNumber.Size = new Size(264, 23);
			this.LabelPortAndNumber.TabIndex = 20;
			this.LabelPortAndNumber.Text = xr[16];
			this.LabelPortAndNumber.TextAlign = ContentAlignment.MiddleLeft;

			//
			// ConnTypeCombo
			//
			this.ConnTypeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			this.ConnTypeCombo.ItemHeight = 13;
			this.ConnTypeCombo.Location = new Point(24, 48);
			this.ConnTypeCombo.Name = "ConnTypeCombo";
			this.ConnTypeCombo.Size = new Size(128, 21);
			this.ConnTypeCombo.TabIndex = 1;
			this.ConnTypeCombo.SelectedIndexChanged+=new EventHandler(ConnTypeIndexChanged);

			//
			// LabelServerAndDomain
			//
			this.LabelServerAndDomain.ImeMode = ImeMode.NoControl;
			this.LabelServerAndDomain.Location = new Point(24, 32);
			this.LabelServerAndDomain.Name = "LabelServerAndDomain";
			this.LabelServerAndDomain.Size = new Size(336, 16);
			this.LabelServerAndDomain.TabIndex = 10;
			this.LabelServerAndDomain.Text = xr[15];

			//
			// LabelPassword
			//
			this.LabelPassword.ImeMode = ImeMode.NoControl;
			this.LabelPassword.Location = new Point(24, 208);
			this.LabelPassword.Name = "LabelPassword";
			this.LabelPassword.Size = new Size(64, 23);
			this.LabelPassword.TabIndex = 19;
			this.LabelPassword.Text = xr[5];
			this.LabelPassword.TextAlign = ContentAlignment.MiddleLeft;

			//
			// LabelServerOrFqdn
			//
			this.LabelServerOrFqdn.ImeMode = ImeMode.NoControl;
			this.LabelServerOrFqdn.Location = new Point(24, 88);
			this.LabelServerOrFqdn.Name = "LabelServerOrFqdn";
			this.LabelServerOrFqdn.Size = new Size(144, 16);
			this.LabelServerOrFqdn.TabIndex = 12;
			this.LabelServerOrFqdn.Text = xr[1];

			//
			// LabelLogin
			//
			this.LabelLogin.ImeMode = ImeMode.NoControl;
			this.LabelLogin.Location = new Point(24, 184);
			this.LabelLogin.Name = "LabelLogin";
			this.LabelLogin.Size = new Size(64, 23);
			this.LabelLogin.TabIndex = 18;
			this.LabelLogin.Text = xr[4];
			this.LabelLogin.TextAlign = ContentAlignment.MiddleLeft;


			//
			// LabelDomainOrPath
			//
			this.LabelDomainOrPath.ImeMode = ImeMode.NoControl;
			this.LabelDomainOrPath.Location = new Point(196, 88);
			this.LabelDomainOrPath.Name = "LabelDomainOrPath";
			this.LabelDomainOrPath.Size = new Size(72, 16);
			this.LabelDomainOrPath.TabIndex = 14;
			this.LabelDomainOrPath.Text = xr[3];

			//
			// LinkLabelTest
			//
			this.LinkLabelTest.ImeMode = ImeMode.NoControl;
			this.LinkLabelTest.LinkArea = new LinkArea(0, 0);
			this.LinkLabelTest.LinkColor = Color.DarkBlue;
			this.LinkLabelTest.Location = new Point(24, 256);
			this.LinkLabelTest.Name = "LinkLabelTest";
			this.LinkLabelTest.Size = new Size(144, 23);
			this.LinkLabelTest.TabIndex = 6;
			this.LinkLabelTest.Text = xr[7];
			this.LinkLabelTest.LinkClicked+=new LinkLabelLinkClickedEventHandler(TestButtonClicked);

			//
			// LabelTestResult
			//
			this.LabelTestResult.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.LabelTestResult.ImeMode = ImeMode.NoControl;
			this.LabelTestResult.Location = new Point(140, 256);
			this.LabelTestResult.Name = "LabelTestResult";
			this.LabelTestResult.Size = new Size(420, 64);
			this.LabelTestResult.TabIndex = 0;

			this.Controls.Add(this.LabelTestResult);
			this.Controls.Add(this.LinkLabelTest);
			this.Controls.Add(this.ProxyPasswordTextBox);
			this.Controls.Add(this.ProxyServerTextBox);
			this.Controls.Add(this.ProxyPortTextBox);
			this.Controls.Add(this.ProxyLoginTextBox);
			this.Controls.Add(this.LabelDefaultText);
			this.Controls.Add(this.LabelPortAndNumber);
			this.Controls.Add(this.ConnTypeCombo);
			this.Controls.Add(this.LabelPassword);
			this.Controls.Add(this.LabelServerOrFqdn);
			this.Controls.Add(this.LabelLogin);
			this.Controls.Add(this.LabelDomainOrPath);
			this.Controls.Add(this.LabelServerAndDomain);
			this.Name = "ConfigTabProxy";
			this.Load+=new EventHandler(HandleLoad);

			this.ResumeLayout(false);
			this.PerformLayout();
		}


		/// <summary>
		/// Pairs a proxy type with its display text; the combo box shows ToString.
		/// </summary>
		private class ConnTypeComboItem
		{
			public ProxyType pt;
			private string text;


			public ConnTypeComboItem(ProxyType pt, string text)
			{
				this.pt = pt;
				this.text = text;
			}


			public override string ToString()
			{
				return this.text;
			}
		}


		private ProxyType GetConnType()
		{
			// Throws if no item is selected, because SelectedItem is then null.
			return ((ConnTypeComboItem)this.ConnTypeCombo.SelectedItem).pt;
		}


		private void SelectConnType(ProxyType pt)
		{
			KillTestThread();

			foreach (ConnTypeComboItem item in this.ConnTypeCombo.Items)
			{
				if (item.pt == pt)
				{
					this.ConnTypeCombo.SelectedItem = item;
				}
			}
		}


		private void UpdateConnTypeFields()
		{
			ProxyType pt = GetConnType();

			if (pt == ProxyType.Direct)
			{
				this.ProxyServerTextBox.Enabled = false;
				this.ProxyPortTextBox.Enabled = false;
				this.ProxyLoginTextBox.Enabled = false;
				this.ProxyPasswordTextBox.Enabled = false;
			}

			if (pt == ProxyType.Socks4)
			{
				this.ProxyServerTextBox.Enabled = true;
				this.ProxyPortTextBox.Enabled = true;
				this.ProxyLoginTextBox.Enabled = true;
				// Socks4 allows a login but no password.
				this.ProxyPasswordTextBox.Enabled = false;
			}

			if (pt == ProxyType.Socks5)
			{
				this.ProxyServerTextBox.Enabled = true;
				this.ProxyPortTextBox.Enabled = true;
				this.ProxyLoginTextBox.Enabled = true;
				this.ProxyPasswordTextBox.Enabled = true;
			}

			if (pt == ProxyType.HttpConnect)
			{
				this.ProxyServerTextBox.Enabled = true;
				this.ProxyPortTextBox.Enabled = true;
				this.ProxyLoginTextBox.Enabled = true;
				this.ProxyPasswordTextBox.Enabled = true;
			}
		}


		private void ConnTypeIndexChanged(object o, EventArgs ea)
		{
			UpdateConnTypeFields();
		}


		private void TestButtonClicked(object o, LinkLabelLinkClickedEventArgs ea)
		{
			try
			{
				// A validation failure is shown in a message box and no test is started.
				CfgSave();
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Error");
				return;
			}

			KillTestThread();
			this.testThread = new TestThread(this);
		}


		/// <summary>
		/// Clears the result label on the UI thread before dropping the reference; the worker
		/// itself keeps running until it checks the flag.
		/// </summary>
		private void KillTestThread()
		{
			if (testThread != null)
			{
				SetLabelText("", false);
				testThread.Kill();
				testThread = null;
			}
		}


		private void SetLabelText(string text, bool bold)
		{
			this.LabelTestResult.ForeColor = bold?Color.DarkRed:SystemColors.ControlText;
			this.LabelTestResult.Text = text;
			// Refresh repaints immediately instead of waiting for the next paint message.
			this.LabelTestResult.Refresh();
		}


		private void HandleLoad(object o, EventArgs ea)
		{
			using (Graphics g = this.CreateGraphics())
			{
				WinUtil.FixLayout(g, LabelLogin);
				WinUtil.FixLayout(g, LabelPassword);

				// Aligns both boxes to the furthest right edge needed. For example, if
				// LabelPassword.Right is 96 after FixLayout, w = max(88, LabelLogin.Right+4, 100),
				// so both boxes move to at least 100.
				int w = Math.Max(Math.Max(this.ProxyLoginTextBox.Left, this.LabelLogin.Right+4), this.LabelPassword.Right+4); 
				this.ProxyPasswordTextBox.Left = w; 
				this.ProxyLoginTextBox.Left = w; 
			}
		}


		private class TestThread
		{
			private ConfigTabProxy parent;
			/// <summary>
			/// Volatile, so the flag set on the UI thread is seen by the worker thread.
			/// </summary>
			private volatile bool kill = false;
		
			public TestThread(ConfigTabProxy parent)
			{
				this.parent = parent;
				ThreadUtil.StartThread("TestThread", new ThreadStart(Run));
			}


			public void Kill()
			{
				this.kill = true;
			}


			private void Run()
			{
				try
				{

					// Checked before and after the blocking Test call so a cancelled run posts
					// nothing new.
					if (IsKilled())
					{
						return;
					}

					Program.SetLanguage();
					TestResult(xr[26], false);

					RpcClient.TestResultEnum tr;
					
					bool configured = AppConfig.Instance.IsAccountConfigured;
					// With an account configured, the whole connection is tested; otherwise an
					// RpcClient of the ProxyConfig server type tests only the proxy.
					if (configured)
					{
						using (RpcClient mub = new RpcClient())
						{
							tr = mub.Test();
						}
					}
					else
					{
						using (RpcClient pc = new RpcClient(RpcClient.ServerType.ProxyConfig))
						{
							tr = pc.Test();
						}
					}

					if (IsKilled())
					{
						return;
					}

					// если мост не сконфигурирован, для проверки прокси принимаем за успех постановку на проверку.
					if (!configured && tr == RpcClient.TestResultEnum.Success)
					{
						// With no configured account, success only means the check was queued, so
						// the queued message is shown instead.
						tr = RpcClient.TestResultEnum.Queued;
					}

					if (tr == RpcClient.TestResultEnum.Success)
					{
						TestResult(xr.TranslateAppName(xr.GetString(27),false), true);
					}
					else if (tr == RpcClient.TestResultEnum.BadConfig)
					{
						TestResult(xr.GetString(29), true);
					}
					else if (tr == RpcClient.TestResultEnum.Queued)
					{
						TestResult(xr.GetString(28), false);
					}
					
				}
				catch (Exception t)
				{
					if (IsKilled())
					{
						return;
					}

					TestResult(xr.GetString(31) + "\r\n\r\n" + t.Message + " ...", true);
				}
				finally
				{
					// A run killed at any point ends with the label cleared.
					if (IsKilled())
					{
						TestResult("", false);
					}
				}

			}


			private void TestResult(string text, bool boldError)
			{
				try
				{
					// Blanking rather than skipping still clears any earlier text from this run.
					if (IsKilled())
					{
						text = "";
					}

					if (!this.parent.IsDisposed)
					{
						// Invoke runs SetLabelText on the UI thread. Exceptions are swallowed,
						// including one raised if the control is torn down between the IsDisposed
						// check and this call.
						this.parent.Invoke(new SetTextDelegate(this.parent.SetLabelText), new object[] { text, boldError });
					}
				}
				catch (Exception)
				{
					// ignore
				}
			}


			private delegate void SetTextDelegate(string text, bool boldError);


			private bool IsKilled()
			{
				return this.kill;
			}
		}
	}
}
