/*
 * Uses the dialog-fit arrangement inherited from its base class and only adds a step before
 * creation that calls RequiresMinHeight on the captcha image control.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using System.Web;

using NntpCore;
using NntpCore.Configuration;
using NntpCore.Net;
using NntpCore.Net.Http;
using NntpCore.Web;

namespace wxNntpApp.nntp.zalrador {
	using NntpApp.nntp.server;

	[CustomizationAttribute(typeof(NntpApp.nntp.server.ZalraDorTrialAccountForm))]
	public class ZalraDorTrialAccountForm : System.Windows.Forms.Customization.SimpleArrangement.DialogFitSimpleArrangement, IBeforeCreateControl {

		public ZalraDorTrialAccountForm() {
		}

		public void BeforeCreateControl(Control Control) {
			Control.FindControl("captchaImage").RequiresMinHeight();
			Control.FindControl("captchaImage").RequiresMinHeight();
		}
	}
}
