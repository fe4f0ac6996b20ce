/*
 * One tracking log record, serialised to XML as timestamp, type and id attributes.
 */
using System;
using System.Xml.Serialization;

namespace NntpApp.tracking {
    public class TrackingLogEntry {
        [XmlAttribute("timestamp")]
        public DateTime timestamp;
        [XmlAttribute("type")]
        public TrackingEntryType type;
        [XmlAttribute("id")]
        public string id;

        public TrackingLogEntry() {
        }
    }
}
