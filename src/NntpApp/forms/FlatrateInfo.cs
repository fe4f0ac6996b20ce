/*
 * One-time and repeatable information boxes, shown only in the Windows GUI, with their texts taken
 * from the "Flatrate Info" resources. Show displays a two-part notice once and then records in
 * AppConfig that it was seen, so later calls skip it. ShowNotAvailable shows its notice on every
 * call.
 */
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.forms
{
	/// <summary>
	/// Summary description for FlatrateInfo.
	/// </summary>
	public class FlatrateInfo
	{
	    static XResource resources = new XResource( "Flatrate Info" );
	    
		private FlatrateInfo()
		{
		}
		
		public static void Show()
		{
		    // Outside the Windows GUI nothing is shown and the seen flag stays unset, so the
		    // notice can still appear on a later GUI run.
		    if( PlatformSpecific.Instance.IsWindowsGUI
		            && !AlreadySeen() )
		    {
			    MessageBox.Show( WinUtil.MainWindow.GetForm(), 
			                     resources[ "1" ] + "\n\n"
			                     + resources.TranslateAppName( resources[ "2" ], false ),
			                     resources.Title,
			                     MessageBoxButtons.OK,
			                     MessageBoxIcon.Information );
			    SetSeen();
		    }
		}
		
		public static void ShowNotAvailable()
		{
		    if( PlatformSpecific.Instance.IsWindowsGUI )
		    {
			    MessageBox.Show( WinUtil.MainWindow.GetForm(), 
			                     resources[ "notavailable_1" ] + "\n\n" + resources[ "notavailable_2" ],
			                     resources.Title,
			                     MessageBoxButtons.OK,
			                     MessageBoxIcon.Information );
		    }
		}
		
		static bool AlreadySeen()
		{
		    // Defaults to false, so a config without this key shows the notice once.
		    return AppConfig.Instance.GetBool( "FlatrateInfo.Seen", false );
		}
		
		public static void SetSeen()
		{
		    AppConfig.Instance.SetBool( "FlatrateInfo.Seen", true );
		}
	}
}
