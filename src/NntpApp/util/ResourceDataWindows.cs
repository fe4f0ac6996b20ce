/*
 * Turns resource bytes from ResourceData into an Image, and returns null when no data is found or
 * when loading or decoding throws; the exception is logged with the resource name.
 */
using System;
using System.Drawing;
using System.Resources;
using NntpApp.nntp;

namespace NntpApp.util {
	public static class ResourceDataWindows {
		public static Image CreateImage(ResourceData resource, string name) {
			return CreateImage(resource, name, null);
		}

		public static Image CreateImage(ResourceData resource, string name, string NameSpace) {
			try {
				byte[] imgData = resource.GetData(name, NameSpace);

				if(imgData == null) {
					return null;
				} else {
					// The stream is not disposed, because Image.FromStream needs it open for as
					// long as the image is used.
					var DataStream = new System.IO.MemoryStream(imgData);
					Image img = Image.FromStream(DataStream);

					return img;
				}
			} catch(Exception ex) {
				AppLog.Log("Load resource image: " + name, ex);
				return null;
			}
		}
	}
}
