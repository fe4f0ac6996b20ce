/*
 * Selects the Partner subclass that brands the application from a partner type character and a
 * partner ID, and stores it in the shared Instance. For some types it also sets test and create
 * account URL templates in which '#' stands for the partner ID. The order of checks in InitPartner
 * matters: the Usenet-To test runs first, then the empty-ID default, then two special IDs, then
 * the switch on type, and finally a plain ZalraDorPartner. Each nested subclass constructor runs
 * after the base constructor, so any field it does not assign, such as version, accountPrefix or
 * apiPort, keeps the base value.
 */
using NntpApp.nntp.config;
using NntpApp.nntp.server;
using NntpApp.util;

namespace NntpApp.nntp {

	public class ZalraDorPartner : Partner {

		/// <summary>
		/// These characters select the partner branch in InitPartner; Elreren shares the ZalraDor
		/// ID lists below.
		/// </summary>
		public const char PartnerTypeZalraDor = 'u';
		public const char PartnerTypeUsenetTo = 't';
		public const char PartnerTypeElreren = 'a';
		public const char PartnerTypeVeltezo = 'w';
		public const char PartnerTypeVeltezoUsenetTo = 'x';
		public const char PartnerTypeMeltaLin = 'f';
		public const char PartnerTypeMeltaLinUsenetTo = 'g';

		private ZalraDorPartner() {
			windowTitle = "ZalraDor v{0} by Weltetec";
			icon = "zalrador.ico";
			linkTitle = null;
			linkURL = null;
			rewriteDisclaimer = null;
			showHybridLogo = true;
			appName = "ZalraDor";
			appNameLink = "ZalraDor";
            controllerPort = 42399;
			version = NntpAppVersion.Version;
			accountPrefix = "avi";
			apiPort = 42444;
		}

		public override string GetCreateAccountURL() {
			if( StringUtil.IsEmpty( Settings.PartnerID ) ) {
				return "http://" + ZalradorDomain.GetDomainByLanguage() + "/index.cfm?bClient=1&dl=am";
			} else {
				if( StringUtil.IsNotEmpty( createAccountURL ) )
					return createAccountURL.Replace( "#", Settings.PartnerID ) + "&" + ZalradorDomain.GetLangToken();
				else
					return "http://" + ZalradorDomain.GetDomainByLanguage() + "/index.cfm?bClient=1&dl=am&TD=" + Settings.PartnerID;
			}
		}

		/// <summary>
		/// Without an external template, strips "bClient=1" from the create URL; for example,
		/// "...index.cfm?bClient=1&amp;dl=am" becomes "...index.cfm?&amp;dl=am".
		/// </summary>
		public override string GetCreateAccountExternalURL() {
			return StringUtil.IsNotEmpty( createAccountExternalURL ) ? createAccountExternalURL : GetCreateAccountURL().Replace( "bClient=1", "" );
		}

		public override string GetTestAccountURL() {
			// The template is returned as is; its '#' placeholder is not replaced here.
			return testAccountURL == null
				? "!http://de.zalrador.example/zalradorde/ClientServiceApp/createTrialAccount.cfm?pp_id=#"
				: testAccountURL;
		}

		public override string TranslateAppName( string str, bool removeName ) {
			// Delegates to PartnerUtil with "ZalraDor" as the name to replace.
			return PartnerUtil.ReplaceAppName( str, removeName, "ZalraDor" );
		}

		/// <summary>
		/// Returns true for type 't' with any ID, and for 'u' or 'a' only when the ID is one of the
		/// seven listed. Every other type returns false, including 'x' and 'g', which the switch
		/// below handles.
		/// </summary>
		private static bool IsUsenetToPartnerID( char partnerType, string partnerID ) {
			if( partnerType == PartnerTypeUsenetTo )
				return true;
			if( partnerType == PartnerTypeZalraDor || partnerType == PartnerTypeElreren ) {
				return partnerID == "394058" || partnerID == "399531" || partnerID == "399570" || partnerID == "400020" || partnerID == "400591" || partnerID == "400753" || partnerID == "400724";
			}

			return false;
		}

		public static void InitPartner( char partnerType, string partnerID ) {
			// This check runs before the empty-ID test, so type 't' with an empty ID still gets
			// UsenetToPartner, and the seven listed IDs never reach the special-ID cases below.
			if( IsUsenetToPartnerID( partnerType, partnerID ) ) {
				Instance = new UsenetToPartner();
				return;
			}

			// With an empty ID and any other type, a plain ZalraDorPartner is created without
			// setting any account URL templates here.
			if( StringUtil.IsEmpty( partnerID ) ) {
				Instance = new ZalraDorPartner();
				return;
			}

			// For 'u' and 'a', these two IDs get branded subclasses. Other IDs fall through to the
			// switch, where 'a' gets the Elreren URLs and 'u' reaches the final default.
			if( partnerType == PartnerTypeZalraDor || partnerType == PartnerTypeElreren ) {
				switch( partnerID ) {
					case "376662":
						Instance = new LanraroLoadPartner();
						return;
					case "388342":
						Instance = new ObrorixPartner();
						return;
				}
			}

			switch( partnerType ) {
				// Lorvevel branding only for ID 406789; every Veltezo partner gets the Veltezo
				// account links.
				case PartnerTypeVeltezo:
					if( partnerID == "406789" ) {
						Instance = new LorvevelPartner();
					} else {
						Instance = new ZalraDorPartner();
					}
					// Set after either instance is created, so the Lorvevel branch and the plain
					// branch get the same Veltezo templates.
					Instance.SetTestAccountURL( "http://www.veltezo.example/AF_TP/Rel/index.cfm?DL=CreateFree&ATP=#&Rst=UNXDE" );
					Instance.SetCreateAccountURL( "http://www.veltezo.example/AF_TP/rel/index.cfm?ATP=#&RST=UNXDE&bClient=1&dl=am" );
					return;
				// The Usenet-To variants differ from their plain type only in the partner class
				// and the extra iSrc=22 parameter.
				case PartnerTypeVeltezoUsenetTo:
					Instance = new UsenetToPartner();
					Instance.SetTestAccountURL( "http://www.veltezo.example/AF_TP/Rel/index.cfm?DL=CreateFree&ATP=#&Rst=UNXDE&iSrc=22" );
					Instance.SetCreateAccountURL( "http://www.veltezo.example/AF_TP/rel/index.cfm?ATP=#&RST=UNXDE&bClient=1&iSrc=22&dl=am" );
					return;
				case PartnerTypeMeltaLin:
					Instance = new ZalraDorPartner();
					Instance.SetTestAccountURL( "http://www.meltalin.example/AF_TA/Rel/index.cfm?DL=CreateFree&TAD=#&Rst=UNXCOM" );
					Instance.SetCreateAccountURL( "http://www.meltalin.example/AF_TA/rel/index.cfm?ATP=#&RST=UNXDE&bClient=1&dl=am" );
					return;
				case PartnerTypeMeltaLinUsenetTo:
					Instance = new UsenetToPartner();
					Instance.SetTestAccountURL( "http://www.meltalin.example/AF_TA/Rel/index.cfm?DL=CreateFree&TAD=#&Rst=UNXCOM&iSrc=22" );
					Instance.SetCreateAccountURL( "http://www.meltalin.example/AF_TA/rel/index.cfm?ATP=#&RST=UNXDE&bClient=1&iSrc=22&dl=am" );
					return;
				case PartnerTypeElreren:
					Instance = new ZalraDorPartner();
					Instance.SetTestAccountURL( "http://de.zalrador.example/index.cfm?DL=CreateFree&TD=#" );
					// The language domain is read once here, so the create template keeps the host
					// of the language active at initialisation.
					Instance.SetCreateAccountURL( "http://" + ZalradorDomain.GetDomainByLanguage() + "/index.cfm?TD=#&bClient=1&dl=am" );
					return;
			}

			// Reached by 'u' with an unlisted ID and by any unlisted type character.
			Instance = new ZalraDorPartner();
		}

		/// <summary>
		/// Uses its own controller port so it can run beside the ZalraDor build.
		/// </summary>
		private class UsenetToPartner : ZalraDorPartner {
			/// <summary>
			/// Sets its own testAccountURL, so GetTestAccountURL returns it instead of the built-in
			/// fallback unless a template is set later. Its own controller port is 42402.
			/// </summary>
			public UsenetToPartner() {
				windowTitle = "Newsport";
				icon = "usenet_to.ico";
				linkTitle = null;
				linkURL = "http://www.newsport.example/";
				rewriteDisclaimer = "Newsport";
				showHybridLogo = false;
				appName = "Newsport";
				appNameLink = "Newsport";
                controllerPort = 42402;
				testAccountURL = "!http://de.zalrador.example/zalradorde/ClientServiceApp/createAccount22.cfm?pp_id=#";
			}
		}

		private class LanraroLoadPartner : ZalraDorPartner {
			/// <summary>
			/// Chosen only for type 'u' or 'a' with ID 376662.
			/// </summary>
			public LanraroLoadPartner() {
				windowTitle = "lanraro:load v{0} - powered by ZalraDor";
				icon = "lanraro.ico";
				linkTitle = "lanraro:load";
				linkURL = "http://go.lanraro.example/load/load";
				rewriteDisclaimer = null;
				showHybridLogo = true;
				appName = "lanraro:load";
				appNameLink = "lanraro load";
                controllerPort = 42400;
			}
		}

		private class ObrorixPartner : ZalraDorPartner {
			/// <summary>
			/// Chosen only for type 'u' or 'a' with ID 388342; appName and appNameLink differ from
			/// the window title and link title.
			/// </summary>
			public ObrorixPartner() {
				windowTitle = "ObroRix Pro";
				icon = "bit.ico";
				linkTitle = "ObroRix Pro";
				linkURL = "http://www.obrorix.example/obrorixpro.php";
				rewriteDisclaimer = null;
				showHybridLogo = true;
				appName = "GarraRen Pro";
				appNameLink = "GarraRen Pro";
                // ObrorixPartner and LorvevelPartner share port 42401.
                controllerPort = 42401;
			}
		}

		private class LorvevelPartner : ZalraDorPartner {
			/// <summary>
			/// Chosen only for type 'w' with ID 406789, and then given the Veltezo account
			/// templates. It is the only partner here that sets splashScreen.
			/// </summary>
			public LorvevelPartner() {
				windowTitle = "Lorvevel v{0}";
				icon = "lorvevel.ico";
				linkTitle = "Lorvevel";
				linkURL = "http://www.lorvevel.example/downloads/";
				rewriteDisclaimer = null;
				showHybridLogo = true;
				appName = "Lorvevel";
				appNameLink = "Lorvevel";
				splashScreen = "lorvevel_splash.png";
                controllerPort = 42401;
			}
		}
	}
}
