using System;
using System.Threading;
using NntpApp.nntp;
using NntpApp.nntp.server;

namespace NntpApp.util {
	/// <summary>
	/// The texts of one section of the strings files, in the language of the calling thread (see
	/// Program.SetLanguage), else in English, else from the unnamed top section; a key with no
	/// entry gives the key itself.
	/// </summary>
	public class XResource {
		#region variables
		private readonly string section;
		#endregion

		public XResource() : this("") {
		}

		public XResource(string section) {
			this.section = section == null ? "" : section;
		}

		public static XResource Section(string section) {
			return new XResource(section);
		}

		#region texts
		public string this[string key] {
			get { return GetString(key); }
		}

		/// <summary>
		/// A text whose key is a number (written as text, e.g. 40 is the key "40").
		/// </summary>
		public string this[int key] {
			get { return GetString(key.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
		}

		/// <summary>
		/// The text with {0}, {1}, ... replaced by the arguments.
		/// </summary>
		public string this[string key, params object[] args] {
			get { return GetStringFormat(key, args); }
		}

		public string GetString(string key) {
			string text = GetStringNull(key);
			return text == null ? key : text;
		}

		public string Get(string key) {
			return GetString(key);
		}

		public string Get(string key, string defaultText) {
			string text = GetStringNull(key);
			return text == null ? defaultText : text;
		}

		/// <summary>
		/// The text, or null when no strings file has the key.
		/// </summary>
		public string GetStringNull(string key) {
			if (key == null)
				return null;
			string text = Find(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, key);
			if (text == null)
				text = Find(XResourceLoader.DefaultLanguage, key);
			return text;
		}

		/// <summary>
		/// The text of the first key, else of the second.
		/// </summary>
		public string GetStringAlternative(string key, string alternativeKey) {
			string text = GetStringNull(key);
			return text != null ? text : GetString(alternativeKey);
		}

		public string GetStringFormat(string key, params object[] args) {
			string text = GetString(key);
			try {
				return String.Format(text, args);
			} catch (FormatException) {
				return text;
			}
		}

		public bool Contains(string key) {
			return GetStringNull(key) != null;
		}

		public string Translate(string key) {
			return GetString(key);
		}

		/// <summary>
		/// Translates a text that serves as its own key (a designer's text).
		/// </summary>
		public string XTranslate(string text) {
			return GetString(text);
		}

		/// <summary>
		/// Puts the partner's program name into a text (see Partner.TranslateAppName).
		/// </summary>
		public string TranslateAppName(string text, bool removeName) {
			return Partner.Instance == null ? text : Partner.Instance.TranslateAppName(text, removeName);
		}

		public string TranslateAppName(string key) {
			return TranslateAppName(GetString(key), false);
		}
		#endregion

		#region common texts
		/// <summary>
		/// The title of the program's message boxes: the partner's program name.
		/// </summary>
		public static string MSGBOX_TITLE_ZalraDor {
			get { return new XResource().AppName; }
		}

		public string Title {
			get { return GetString("Title"); }
		}

		public string OK {
			get { return GetString("OK"); }
		}

		public string Cancel {
			get { return GetString("Cancel"); }
		}

		public string Delete {
			get { return GetString("Delete"); }
		}

		public string AppName {
			get { return Partner.Instance == null ? GetString("AppName") : Partner.Instance.GetAppName(); }
		}
		#endregion

		#region private methods
		private string Find(string language, string key) {
			Map<string, Map<string, string>> sections = XResourceLoader.GetLanguage(language);
			Map<string, string> texts = sections[section];
			string text = texts == null ? null : texts[key];
			if (text == null && section.Length > 0) {
				texts = sections[""];
				text = texts == null ? null : texts[key];
			}
			return text;
		}
		#endregion
	}
}
