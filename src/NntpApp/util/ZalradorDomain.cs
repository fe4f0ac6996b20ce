/*
 * Maps Settings.LanguageID to the ZalraDor host name and the matching sLangToken parameter used in
 * account URLs. German, French, Italian, Spanish and Dutch each have their own entries; any other
 * language falls back to www and ENG. Both methods read the setting on each call, and they must
 * cover the same languages to stay in step.
 */
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.server.util;

namespace NntpApp.util {
	public class ZalradorDomain {
		public ZalradorDomain() {
		}

		public static string GetDomainByLanguage() {
			var id = Settings.LanguageID;

			if( id == I18N.Language.GERMAN )
				return "de.zalrador.example";
			if( id == I18N.Language.FRENCH )
				return "fr.zalrador.example";
			if( id == I18N.Language.ITALY )
				return "it.zalrador.example";
			if( id == I18N.Language.SPANISH )
				return "es.zalrador.example";
			if( id == I18N.Language.DUTCH )
				return "nl.zalrador.example";
			return "www.zalrador.example";
		}

		public static string GetLangToken() {
			var id = Settings.LanguageID;

			if( id == I18N.Language.GERMAN )
				return "sLangToken=DE";
			if( id == I18N.Language.FRENCH )
				return "sLangToken=FR";
			if( id == I18N.Language.ITALY )
				return "sLangToken=IT";
			if( id == I18N.Language.SPANISH )
				return "sLangToken=ES";
			if( id == I18N.Language.DUTCH )
				return "sLangToken=NL";
			return "sLangToken=ENG";
		}
	}

}
