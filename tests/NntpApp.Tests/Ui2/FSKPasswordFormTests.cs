/*
 * Sets the account password in the AppConfig singleton, types into the form's password box, clicks
 * OK and reads DialogResult. The old password is restored in finally. Case matters, and an empty
 * account password is never matched, not even by empty input.
 */
using System.Windows.Forms;
using NntpApp.forms;
using NntpApp.nntp;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// The age check before the adult-content filter goes off (ConfigTabApplication): only the
	/// account's own password passes it.
	/// </summary>
	public class FSKPasswordFormTests
	{
		[Theory]
		[InlineData("secret", "secret", true)]
		[InlineData("secret", "Secret", false)]
		[InlineData("secret", "", false)]
		[InlineData("", "", false)]
		public void OnlyTheAccountPasswordPasses(string accountPassword, string typed, bool passes)
		{
			AppConfig config = AppConfig.Instance;
			string oldPassword = config.GetPassword();
			config.SetLogin(config.GetLogin(), accountPassword);
			try
			{
				using (FSKPasswordForm form = new FSKPasswordForm())
				{
					// PerformClick only clicks a button that can be selected, which needs the form
					// shown.
					form.Show();
					form.Controls["textBoxPassword"].Text = typed;
					((Button)form.Controls["buttonOK"]).PerformClick();
					// None means the form stayed open after OK.
					Assert.Equal(passes ? DialogResult.OK : DialogResult.None, form.DialogResult);
				}
			}
			finally
			{
				// Keeps the current login and restores only the password.
				config.SetLogin(config.GetLogin(), oldPassword);
			}
		}
	}
}
