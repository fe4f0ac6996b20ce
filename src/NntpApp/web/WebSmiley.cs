using System.Drawing;
using NntpApp.nntp.chat;
using NntpApp.util;

namespace NntpApp.web
{
	/// <summary>
	/// The chat smileys for the web pages: finds the first smiley code in a text and gives the
	/// file name of its picture, which the page loads from the resources.
	/// </summary>
	public class WebSmiley
	{
		public static readonly WebSmiley Instance = new WebSmiley();

		private WebSmiley()
		{
		}

		/// <summary>
		/// The picture file of the first smiley in the text, with the code's position and length;
		/// null when the text holds none.
		/// </summary>
		public string FindSmiley(string text, out int pos, out int length)
		{
			Image image = Smiley.Instance.FindSmiley(text, out pos, out length);
			if (image == null)
			{
				return null;
			}
			foreach (ImageObject smiley in Smiley.Instance.GetImages())
			{
				if ((Image)smiley == image)
				{
					return smiley.Name;
				}
			}
			return null;
		}
	}
}
