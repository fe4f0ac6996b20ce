/*
 * Base class for the wizard pages: the form calls Init once with the shared Upload,
 * CheckNextButtonEnabled and PanelActivated when a page is shown, and Verify before advancing. The
 * defaults do nothing and always accept.
 */
using System.Drawing;
using System.Windows.Forms;
using NntpApp.nntp.upload;
using NntpApp.util;

namespace ZalraDor.upload
{
	public class NewUploadPanel : UserControl
	{
		public NewUploadForm Parent;
		protected static XResource resources;

		public NewUploadPanel()
		{
			Parent = null;
		}

		private void InitializeComponent()
		{
			SuspendLayout();

			Name = ("NewUploadPanel");
			Size = (new Size(446, 294));

			ResumeLayout(false);
		}

		public virtual void CheckNextButtonEnabled()
		{
		}

		public virtual void Init(Upload upload)
		{
		}

		public virtual void PanelActivated()
		{
		}

		public virtual bool Verify()
		{
			return (true);
		}

		static NewUploadPanel()
		{
			resources = new XResource(("NewUploadPanel"));
		}
	}
}
