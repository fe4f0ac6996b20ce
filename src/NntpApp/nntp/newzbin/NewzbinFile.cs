using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace NntpApp.nntp.newzbin {
	/// <summary>
	/// An NZB file: the list of posted files, each with its poster, date, subject, groups and the
	/// message IDs of its segments (parts). Load reads the XML format that NewzbinFileCreate
	/// writes.
	/// </summary>
	public class NewzbinFile {
		#region Types
		public class NSegment {
			public int Number;
			public long Bytes;
			/// <summary>Message ID without angle brackets, as the NZB format keeps it.</summary>
			public string MessageID;
		}

		public class NFile {
			public string Poster;
			public DateTime Date;
			public string Subject;
			public List<string> Groups = new List<string>();
			public List<NSegment> Segments = new List<NSegment>();
		}
		#endregion

		public const string NzbExtension = ".nzb";
		internal const string NzbNamespace = "http://www.newzbin.com/DTD/2003/nzb";

		public List<NFile> Files = new List<NFile>();

		/// <summary>Reads the files of an NZB document; elements are matched by local name.</summary>
		public void Load(string path) {
			XmlDocument doc = new XmlDocument();
			// The DOCTYPE names a DTD on the web that is never fetched.
			doc.XmlResolver = null;
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.DtdProcessing = DtdProcessing.Ignore;
			settings.XmlResolver = null;
			using (XmlReader reader = XmlReader.Create(path, settings)) {
				doc.Load(reader);
			}
			Files.Clear();
			foreach (XmlNode node in doc.DocumentElement.ChildNodes) {
				XmlElement fileElement = node as XmlElement;
				if (fileElement == null || fileElement.LocalName != "file") continue;
				NFile file = new NFile();
				file.Poster = fileElement.GetAttribute("poster");
				file.Subject = fileElement.GetAttribute("subject");
				long seconds;
				if (long.TryParse(fileElement.GetAttribute("date"), NumberStyles.Integer, CultureInfo.InvariantCulture, out seconds)) {
					file.Date = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds).ToLocalTime();
				}
				foreach (XmlNode child in fileElement.ChildNodes) {
					XmlElement e = child as XmlElement;
					if (e == null) continue;
					if (e.LocalName == "groups") {
						foreach (XmlNode g in e.ChildNodes) {
							if (g is XmlElement && g.LocalName == "group") file.Groups.Add(g.InnerText.Trim());
						}
					} else if (e.LocalName == "segments") {
						foreach (XmlNode s in e.ChildNodes) {
							XmlElement se = s as XmlElement;
							if (se == null || se.LocalName != "segment") continue;
							NSegment seg = new NSegment();
							int.TryParse(se.GetAttribute("number"), NumberStyles.Integer, CultureInfo.InvariantCulture, out seg.Number);
							long.TryParse(se.GetAttribute("bytes"), NumberStyles.Integer, CultureInfo.InvariantCulture, out seg.Bytes);
							seg.MessageID = se.InnerText.Trim();
							file.Segments.Add(seg);
						}
					}
				}
				Files.Add(file);
			}
		}
	}
}
