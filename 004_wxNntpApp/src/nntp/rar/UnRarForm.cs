/*
 * Binds the rar progress, password and extract dialogs to the dialog-fitting simple arrangement,
 * unchanged. The main unrar form is laid out by hand on its existing sizer: the toolbar at the
 * top, and below it the files table taking the rest of the space. Unlike the dialogs, the main
 * form is not fitted, so its size stays as it is.
 */
namespace wxNntpApp.nntp.rar
{
	[System.Windows.Forms.Customization.Customization( typeof(NntpApp.nntp.rar.UnRarProgressForm) )]
	public class UnRarProgressForm : System.Windows.Forms.Customization.SimpleArrangement.DialogFitSimpleArrangement
	{
		public UnRarProgressForm()
		{
		}
	}

	[System.Windows.Forms.Customization.Customization( typeof(NntpApp.nntp.rar.UnRarPasswordForm) )]
	public class UnRarPasswordForm : System.Windows.Forms.Customization.SimpleArrangement.DialogFitSimpleArrangement
	{
		public UnRarPasswordForm()
		{
		}
	}

	[System.Windows.Forms.Customization.Customization( typeof(NntpApp.nntp.rar.UnRarExtractForm) )]
	public class UnRarExtractForm : System.Windows.Forms.Customization.SimpleArrangement.DialogFitSimpleArrangement
	{
		public UnRarExtractForm()
		{
		}
	}

	[System.Windows.Forms.Customization.Customization( typeof( NntpApp.nntp.rar.UnRarForm ) )]
	public class UnRarForm : System.Windows.Forms.Customization.ILayout
	{
		public UnRarForm()
		{
		}

		public void Layout( System.Windows.Forms.Control Control )
		{
			wx.Sizer sizer = Control.WxWidgetsControl.Sizer;
			// Proportion 0 with no flags keeps the toolbar at its own height and width.
			sizer.Add( Control.Controls[ "toolbar" ].WxWidgetsControl );
			// Proportion 1 with expand gives the table all the remaining height and width, inside
			// a 10 px border.
			sizer.Add( Control.Controls[ "tableFiles" ].WxWidgetsControl, 1, wx.SizerFlags.eEXPAND | wx.SizerFlags.eALL, 10 );
		}
	}
}
