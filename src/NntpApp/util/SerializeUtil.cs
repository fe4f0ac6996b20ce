using System;
using System.IO;
using NntpApp.nntp;

namespace NntpApp.util
{
	/// <summary>
	/// Stores a SerializeObject in a file: the object's SerializeVersion as an int, then what its
	/// Serialize writes. Deserialize is handed the version found in the file.
	/// </summary>
	public static class SerializeUtil
	{
		#region files
		/// <summary>
		/// Writes to a temporary file first and then puts it in place, so a failed write leaves
		/// the old file. With backup the old file is kept as file + ".bak".
		/// </summary>
		public static void Save(SerializeObject obj, string file, bool backup)
		{
			string tmp = file + ".tmp";
			using (FileStream fs = new FileStream(tmp, FileMode.Create, FileAccess.Write))
			using (BinaryWriter w = new BinaryWriter(fs)) {
				w.Write(obj.SerializeVersion());
				obj.Serialize(w);
			}
			if (File.Exists(file)) {
				if (backup)
					File.Copy(file, file + ".bak", true);
				File.Delete(file);
			}
			File.Move(tmp, file);
		}

		/// <summary>
		/// Reads the object from the file. A missing or unreadable file leaves the object cleared
		/// (SerializeClear); with backup an unreadable file is retried from file + ".bak".
		/// </summary>
		public static void Load(SerializeObject obj, string file, bool backup)
		{
			if (!TryLoad(obj, file) && !(backup && TryLoad(obj, file + ".bak")))
				obj.SerializeClear();
		}

		private static bool TryLoad(SerializeObject obj, string file)
		{
			if (!File.Exists(file))
				return false;
			try {
				using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
				using (BinaryReader r = new BinaryReader(fs)) {
					int version = r.ReadInt32();
					obj.Deserialize(r, version);
				}
				return true;
			} catch (Exception e) {
				AppLog.Log("Reading " + file, e);
				obj.SerializeClear();
				return false;
			}
		}
		#endregion

		#region strings
		/// <summary>
		/// A null string is written as "", so BinaryReader.ReadString also reads it back.
		/// </summary>
		public static void WriteStringNull(BinaryWriter w, string s)
		{
			w.Write(s == null ? "" : s);
		}

		/// <summary>
		/// Reads what WriteStringNull wrote; "" gives null.
		/// </summary>
		public static string ReadStringNull(BinaryReader r)
		{
			string s = r.ReadString();
			return s.Length == 0 ? null : s;
		}
		#endregion
	}
}
