/*
 * Registers a default host name for each server role and builds serverMappings from those defaults
 * before loading the configuration found at Program.CfgPath. Initialize replaces the shared
 * Instance and, only when developer features are on, calls Load a second time after logging.
 */
using NntpApp.util;

namespace NntpApp.nntp {

	public class ZalraDorSettings : UrlMapping {

		private ZalraDorSettings( string path ) : base( path ) {
			serverDefaults.Add( "searchserver", "search.zalrador.example" );
			serverDefaults.Add( "chatserver", "chat.zalrador.example" );
			serverDefaults.Add( "editserver", "edit.zalrador.example" );
			serverDefaults.Add( "uploadserver", "upload.zalrador.example" );
			serverDefaults.Add( "pixserver", "pix.zalrador.example" );
			serverDefaults.Add( "updateserver", "update.zalrador.example" );
			// The defaults must all be added before this line, so the mapping starts from them
			// before Load runs.
			serverMappings = new Map<string, string>( serverDefaults );
			Load();
		}

		public new static void Initialize() {
			Instance = new ZalraDorSettings( Program.CfgPath );
			if( Settings.DeveloperFeaturesEnabled) {
				AppLog.Log( "Trying to load Server Mappings..." );
				Instance.Load();
			}
		}

	}

}
