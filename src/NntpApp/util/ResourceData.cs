using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using NntpApp.nntp;

namespace NntpApp.util {
	/// <summary>
	/// The files shipped with the program in its "resources" folder: strings, images, icons and
	/// web templates. An image that is not there is given as a blank placeholder image.
	/// </summary>
	public class ResourceData {
		#region variables
		private static ResourceData instance;
		private static byte[] placeholderImage;

		private readonly string folder;
		#endregion

		public ResourceData(string folder) {
			this.folder = folder;
		}

		public static ResourceData Instance {
			get {
				if (instance == null)
					Initialize();
				return instance;
			}
		}

		public static void Initialize() {
			instance = new ResourceData(Path.Combine(Program.AppPath, "resources"));
		}

		#region public methods
		public byte[] GetData(string name) {
			return GetData(name, null);
		}

		/// <summary>
		/// The file's bytes, from the subfolder nameSpace first when given; null when there is no
		/// such file or the name leads out of the folder, but a blank image for a missing image file.
		/// </summary>
		public byte[] GetData(string name, string nameSpace) {
			if (StringUtil.IsEmpty(name))
				return null;
			try {
				if (StringUtil.IsNotEmpty(nameSpace)) {
					string themed = PathOf(nameSpace, name);
					if (themed != null && File.Exists(themed))
						return File.ReadAllBytes(themed);
				}
				string file = PathOf("", name);
				if (file == null)
					return null;
				if (File.Exists(file))
					return File.ReadAllBytes(file);
			} catch (Exception ex) {
				AppLog.Log("ResourceData.GetData " + name, ex);
			}
			if (IsImageName(name))
				return GetPlaceholderImage();
			return null;
		}
		#endregion

		#region private methods
		/// <summary>
		/// The full path of name in the subfolder; null when it is not inside the folder.
		/// </summary>
		private string PathOf(string subFolder, string name) {
			string file = Path.GetFullPath(Path.Combine(Path.Combine(folder, subFolder), name));
			return file.StartsWith(Path.GetFullPath(folder) + Path.DirectorySeparatorChar) ? file : null;
		}

		private static bool IsImageName(string name) {
			string ext = Path.GetExtension(name).ToLower();
			return ext == ".png" || ext == ".gif" || ext == ".jpg" || ext == ".jpeg" || ext == ".bmp";
		}

		/// <summary>
		/// A transparent 16x16 PNG, made once.
		/// </summary>
		private static byte[] GetPlaceholderImage() {
			lock (typeof(ResourceData)) {
				if (placeholderImage == null) {
					using (Bitmap bitmap = new Bitmap(16, 16, PixelFormat.Format32bppArgb))
					using (MemoryStream stream = new MemoryStream()) {
						bitmap.Save(stream, ImageFormat.Png);
						placeholderImage = stream.ToArray();
					}
				}
				return placeholderImage;
			}
		}
		#endregion
	}
}
