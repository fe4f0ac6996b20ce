/*
 * Contract for binary persistence, where Deserialize also receives an integer version number.
 */
using System.IO;

namespace NntpApp.util {
	public interface SerializeObject {
		void Serialize(BinaryWriter w);
		void Deserialize(BinaryReader r, int version);
		int SerializeVersion();
		void SerializeClear();
	}
}
