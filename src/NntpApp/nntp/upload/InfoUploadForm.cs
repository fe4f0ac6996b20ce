/*
 * Shows an information dialog about uploading, made of three localized paragraphs with the
 * application name filled in, and reports whether the user confirmed it. Show and IsConfirmed
 * share the key "UploadInfoForm".
 */
using System.Windows.Forms;
using NntpApp.util;
using NntpApp.forms;
using NntpApp.controls;

namespace NntpApp.nntp.upload
{
	public class InfoUploadForm : InfoMsgForm
	{
		private static XResource res_ = new XResource("App.nntp.upload.UploadInfoForm");

		public InfoUploadForm(bool isModal, bool confirmChecked)
			: base(isModal, true, confirmChecked)
		{
		}

		protected override void Init()
		{
			Text = res_.Title;
			AddPara(res_.TranslateAppName(res_["para1"], false));
			AddPara(res_.TranslateAppName(res_["para2"], false));
			AddPara(res_.TranslateAppName(res_["para3"], false));
		}

		public static void Show(bool isModal, bool showAlways, bool confirmChecked)
		{
			Show("UploadInfoForm", isModal, showAlways, null, delegate(bool modal)
			{
				// The factory uses the captured isModal argument, not the delegate's modal
				// parameter.
				return new InfoUploadForm(isModal, confirmChecked);
			});
		}

		public static bool IsConfirmed()
		{
			return IsConfirmed("UploadInfoForm");
		}
	}
}
