using System;
using System.Collections.Generic;
using System.Drawing;
using NntpApp.util;

namespace NntpApp.nntp.chat
{
	/// <summary>
	/// The smileys of the chat: each text code and its picture.
	/// </summary>
	public class Smiley
	{
		#region Fields
		private static readonly string[,] Codes = {
			{ ":-)", "smiley_smile.png" },
			{ ":)", "smiley_smile.png" },
			{ ";-)", "smiley_wink.png" },
			{ ";)", "smiley_wink.png" },
			{ ":-(", "smiley_sad.png" },
			{ ":(", "smiley_sad.png" },
			{ ":-D", "smiley_grin.png" },
			{ ":D", "smiley_grin.png" },
			{ ":-P", "smiley_tongue.png" },
			{ ":P", "smiley_tongue.png" },
			{ ":-O", "smiley_surprised.png" },
			{ "8-)", "smiley_cool.png" }
		};

		// After Codes: static fields are set in the order written, and the constructor reads Codes.
		public static readonly Smiley Instance = new Smiley();

		private List<string> codes = new List<string>();
		private Map<string, ImageObject> imageByFile = new Map<string, ImageObject>();
		private Map<string, ImageObject> imageByCode = new Map<string, ImageObject>();
		private List<ImageObject> images = new List<ImageObject>();
		#endregion

		#region Constructor
		private Smiley()
		{
			for (int i = 0; i < Codes.GetLength(0); i++) {
				string code = Codes[i, 0];
				string file = Codes[i, 1];
				ImageObject image;
				if (!imageByFile.TryGetValue(file, out image)) {
					image = Images.Get(file);
					imageByFile[file] = image;
					images.Add(image);
				}
				codes.Add(code);
				imageByCode[code] = image;
			}
		}
		#endregion

		/// <summary>
		/// One picture of each smiley, in the order of the list.
		/// </summary>
		public List<ImageObject> GetImages()
		{
			return new List<ImageObject>(images);
		}

		/// <summary>
		/// The first code of the picture, or null.
		/// </summary>
		public string GetCodeByImage(ImageObject image)
		{
			foreach (string code in codes) {
				if (imageByCode[code] == image) {
					return code;
				}
			}
			return null;
		}

		/// <summary>
		/// The picture of the first smiley code in the text, its position and length; null when
		/// the text holds none (or the picture cannot be had). Of codes starting at the same place
		/// the longest wins.
		/// </summary>
		public Image FindSmiley(string text, out int pos, out int length)
		{
			pos = -1;
			length = 0;
			string found = null;
			foreach (string code in codes) {
				int i = text.IndexOf(code, StringComparison.Ordinal);
				if (i >= 0 && (pos < 0 || i < pos || (i == pos && code.Length > length))) {
					pos = i;
					length = code.Length;
					found = code;
				}
			}
			if (found == null) {
				pos = 0;
				return null;
			}
			return imageByCode[found];
		}
	}
}
