/*
 * Each test builds account forms inside JobsWindow.Run, copies what it sees into locals, and
 * asserts only after Run returns. JobsWindow.Open wraps an action and yields the names of the
 * forms it opened, so the tests compare those lists with expected form names. GroupsJob.Find and
 * GroupsJob.Field reach controls and private fields of the forms by type or by name, and Call
 * invokes a private handler by reflection. Settings written by one test, such as the proxy, are
 * reset within that test.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.nntp.server;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>Job 2: the account wizard checks the account with the service; its proxy form saves the proxy,
	/// the trial form opens; the account status check shows the account unpaid; the service refuses a trial account.</summary>
	public class AccountJobTests
	{
		[Fact]
		public void WizardRefusesAnUnknownAccountAndOpensProxyAndTrialForms()
		{
			System.Collections.Generic.List<string> proxy = null, trial = null, check = null;
			string login = null;
			JobsWindow.Run(new string[0], main => {
				AccountWizardForm wizard = new AccountWizardForm();
				wizard.Show();
				// The link handler is private, so it is invoked directly with a null sender and
				// null event arguments.
				proxy = JobsWindow.Open(() => Call(wizard, "linkProxy_LinkClicked", null, null));
				wizard.Controls["tbAccountName"].Text = "nobody";
				wizard.Controls["tbPassword"].Text = "wrong";
				check = JobsWindow.Open(() => ((Button)wizard.Controls["btOK"]).PerformClick());
				// Read right after OK; the test expects no login stored for the refused account.
				login = AppConfig.Instance.GetLogin();
				wizard.Close();
				trial = JobsWindow.Open(() => new NntpApp.nntp.server.ZalraDorTrialAccountForm().Show());
			});
			Assert.Equal(new[] { "AccountWizardProxyForm" }, proxy);
			Assert.Contains("InfoAccountInvalidForm", check);
			Assert.True(string.IsNullOrEmpty(login));
			Assert.Equal(new[] { "ZalraDorTrialAccountForm" }, trial);
		}

		/// <summary>
		/// The account wizard signs in the stand-in's accounts that the README names (it puts
		/// "user" before the name); then the settings page takes that login and saves, its labels
		/// beside their boxes.
		/// </summary>
		[Theory]
		[InlineData("tester", "secret", "usertester")]
		[InlineData("admin", "adminpw", "useradmin")]
		public void WizardSignsInTheReadmeAccountAndTheSettingsSaveIt(string name, string password, string login)
		{
			System.Collections.Generic.List<string> check = null, errors = null;
			string signedIn = null;
			bool saved = false;
			int[] labels = null;
			JobsWindow.Run(new string[0], main => {
				AccountWizardForm wizard = new AccountWizardForm();
				wizard.Show();
				wizard.Controls["tbAccountName"].Text = name;
				wizard.Controls["tbPassword"].Text = password;
				check = JobsWindow.Open(() => ((Button)wizard.Controls["btOK"]).PerformClick());
				signedIn = AppConfig.Instance.GetLogin();
				wizard.Close();
				errors = JobsWindow.Open(() => {
					NntpApp.config.ConfigForm form = AppSpecific.Instance.CreateConfigForm();
					form.Show();
					Control tab = GroupsJob.Find<ZalraDor.config.ConfigTabServer>(form);
					Func<string, int> top = field => ((Control)GroupsJob.Field(tab, field)).Top;
					// A label's top minus its box's top is 0 when both start on the same line,
					// e.g. labLogin at 40 and tbLogin at 40.
					labels = new[] { top("labLogin") - top("tbLogin"), top("labPassword") - top("tbPassword") };
					// The forms that Open reports go into the assertion message, so a failed Save
					// shows which windows it raised.
					saved = form.Save();
					form.Close();
				});
			});
			Assert.Empty(check);
			Assert.Equal(login, signedIn);
			Assert.True(saved, string.Join(",", errors));
			Assert.Equal(new[] { 0, 0 }, labels);
		}

		[Fact]
		public void AccountStatusCheckShowsTheUnpaidAccountInTheStatusBar()
		{
			string shown = null;
			bool disabled = false;
			JobsWindow.Run("tester", new string[0], main => {
				// a changed account is checked again, as the account wizard's OK asks
				AppEvents.FireAccountChanged();
				Label info = (Label)GroupsJob.Field(GroupsJob.Find<ZalraDor.forms.StatusBarPanel>(main), "MainAccountInfo");
				// Both conditions are awaited because the status can be available before the
				// panel's label gets its text.
				GroupsJob.WaitFor(() => AccountStatusUpdater.Instance.IsAccountStatusAvailable && info.Text != "");
				disabled = AccountStatusUpdater.Instance.IsAccountDisabled;
				shown = info.Text;
			});
			// the stand-in's accounts are unpaid
			Assert.True(disabled);
			Assert.Equal("not paid", shown);
		}

		[Fact]
		public void ProxyFormOfTheWizardSavesTheProxy()
		{
			string saved = null;
			JobsWindow.Run(new string[0], main => {
				// Each call builds a fresh form; IsDisposed is true once OK has closed it, which
				// the assertions treat as the values being accepted.
				Func<int, string, bool> set = (type, server) => {
					AccountWizardProxyForm form = new AccountWizardProxyForm();
					form.Show();
					Control tab = form.Controls["tabConfig"];
					((ComboBox)GroupsJob.Field(tab, "m_TypeComboBox")).SelectedIndex = type;
					((TextBox)GroupsJob.Field(tab, "m_ServerTextBox")).Text = server;
					((TextBox)GroupsJob.Field(tab, "m_PortTextBox")).Text = "1081";
					((Button)form.Controls["btOK"]).PerformClick();
					return form.IsDisposed;
				};
				Assert.True(set(2, "proxy.invalid"));
				// Read between the two calls, before the second one resets the proxy.
				saved = AppConfig.Instance.GetInt("Proxy.Type", 0) + " " + AppConfig.Instance.GetString("Proxy.Server") + ":" + AppConfig.Instance.GetInt("Proxy.Port", 0);
				// no proxy again, for the other steps of this process
				Assert.True(set(0, ""));
			});
			// The final assertion expects combo index 2 to be saved as the Socks5 type, together
			// with the server and port.
			Assert.Equal((int)NntpApp.nntp.proxy.ProxyType.Socks5 + " proxy.invalid:1081", saved);
		}

		[Fact]
		public void TrialAccountIsRefusedByTheService()
		{
			System.Collections.Generic.List<string> shown = new System.Collections.Generic.List<string>();
			bool captcha = false;
			MessageLog log = new MessageLog();
			// The writer is removed in the finally block, so it stops collecting log lines even
			// when Run throws.
			AppLog.Writers.Add(log);
			try {
				JobsWindow.Run(new string[0], main => {
					NntpApp.nntp.server.ZalraDorTrialAccountForm form = new NntpApp.nntp.server.ZalraDorTrialAccountForm();
					form.Show();
					((TextBox)GroupsJob.Field(form, "tbEmail")).Text = "someone@example.invalid";
					// the service's captcha for the address
					captcha = GroupsJob.WaitFor(() => GroupsJob.Field(form, "mCaptchaChallenge") != null && ((PictureBox)GroupsJob.Field(form, "pbCaptcha")).Image != null);
					((TextBox)GroupsJob.Field(form, "tbCode")).Text = "abc";
					shown = JobsWindow.Open(() => ((Button)GroupsJob.Field(form, "btnOK")).PerformClick());
					form.Close();
				});
			} finally {
				AppLog.Writers.Remove(log);
			}
			Assert.True(captcha);
			// the stand-in offers no trial accounts: the form says so
			Assert.Equal(new[] { "MessageBoxForm" }, shown);
			// The refusal text is checked in the log, since the message box itself shows only as a
			// form name.
			Assert.Contains("The trial account could not be created", log.Text);
		}

		private class MessageLog : AppLogWriter
		{
			/// <summary>
			/// Text is written by Write and read by the test after Run returns, which is why the
			/// field is volatile.
			/// </summary>
			public volatile string Text = "";

			public override void Write(string line)
			{
				// Only the lines that JobsWindow logs for message boxes are kept.
				if (line.Contains("JobsWindow: message box: "))
					Text += line;
			}
		}

		static void Call(object o, string method, params object[] args)
		{
			// Only non-public instance methods are searched, matching private event handlers by
			// name.
			o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
		}
	}
}
