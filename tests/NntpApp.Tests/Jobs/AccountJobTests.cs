using System;
using System.Reflection;
using System.Windows.Forms;
using NntpApp.forms;
using NntpApp.nntp;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>Job 2: the account wizard checks the account with the service; its proxy form and the trial form open.</summary>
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
				proxy = JobsWindow.Open(() => Call(wizard, "linkProxy_LinkClicked", null, null));
				wizard.Controls["tbAccountName"].Text = "nobody";
				wizard.Controls["tbPassword"].Text = "wrong";
				check = JobsWindow.Open(() => ((Button)wizard.Controls["btOK"]).PerformClick());
				login = AppConfig.Instance.GetLogin();
				wizard.Close();
				trial = JobsWindow.Open(() => new NntpApp.nntp.server.ZalraDorTrialAccountForm().Show());
			});
			Assert.Equal(new[] { "AccountWizardProxyForm" }, proxy);
			Assert.Contains("InfoAccountInvalidForm", check);
			Assert.True(string.IsNullOrEmpty(login));
			Assert.Equal(new[] { "ZalraDorTrialAccountForm" }, trial);
		}

		static void Call(object o, string method, params object[] args)
		{
			o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
		}
	}
}
