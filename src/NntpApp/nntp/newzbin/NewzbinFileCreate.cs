/*
 * Writes posted files as an NZB document that NewzbinFile.Load reads back. Each entry becomes one
 * file element with poster, date and subject attributes, then its groups and its segments, all in
 * the NZB namespace. Null poster or subject is written as an empty attribute.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;

namespace NntpApp.nntp.newzbin {
	/// <summary>
	/// Writes an NZB file (XML, UTF-8, NZB 1.1 document type) from a list of files.
	/// </summary>
	public class NewzbinFileCreate {
		public void Export(List<NewzbinFile.NFile> files, string path) {
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			// A UTF8Encoding made with false writes no byte-order mark before the XML declaration.
			settings.Encoding = new UTF8Encoding(false);
			using (XmlWriter w = XmlWriter.Create(path, settings)) {
				w.WriteStartDocument();
				w.WriteDocType("nzb", "-//newzBin//DTD NZB 1.1//EN", "http://www.newzbin.com/DTD/nzb/nzb-1.1.dtd", null);
				w.WriteStartElement("nzb", NewzbinFile.NzbNamespace);
				foreach (NewzbinFile.NFile file in files) {
					w.WriteStartElement("file", NewzbinFile.NzbNamespace);
					w.WriteAttributeString("poster", file.Poster ?? "");
					// DateTime.MinValue stands for no date and is written as 0. Any other date
					// becomes whole seconds since the Unix epoch in UTC, with the fraction cut
					// off; for example, 90.7 seconds gives 90.
					long seconds = file.Date == DateTime.MinValue ? 0 :
						(long)(file.Date.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
					w.WriteAttributeString("date", seconds.ToString(CultureInfo.InvariantCulture));
					w.WriteAttributeString("subject", file.Subject ?? "");
					w.WriteStartElement("groups", NewzbinFile.NzbNamespace);
					foreach (string group in file.Groups) w.WriteElementString("group", NewzbinFile.NzbNamespace, group);
					w.WriteEndElement();
					w.WriteStartElement("segments", NewzbinFile.NzbNamespace);
					foreach (NewzbinFile.NSegment seg in file.Segments) {
						w.WriteStartElement("segment", NewzbinFile.NzbNamespace);
						w.WriteAttributeString("bytes", seg.Bytes.ToString(CultureInfo.InvariantCulture));
						w.WriteAttributeString("number", seg.Number.ToString(CultureInfo.InvariantCulture));
						// The message ID is written as element text, and the writer escapes
						// characters such as & and <.
						w.WriteString(seg.MessageID);
						w.WriteEndElement();
					}
					// This closes segments, and the next call closes the file element of this
					// entry.
					w.WriteEndElement();
					w.WriteEndElement();
				}
				w.WriteEndElement();
				w.WriteEndDocument();
			}
		}
	}
}
