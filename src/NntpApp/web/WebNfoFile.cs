/*
 * Turns raw NFO bytes into HTML text. The bytes go through ServerNfo preprocessing and
 * trailing-whitespace trimming. Long lines are then wrapped, detected links are wrapped in
 * anchors, and the remaining text is escaped. Spaces become &nbsp; so that runs of spaces keep
 * their alignment instead of collapsing in HTML. Each output line ends with CRLF.
 */
using System;
using System.Text;
using NntpApp.util;
using NntpApp.nntp.server;

namespace NntpApp.web
{
	internal class WebNfoFile
	{
		public static string Convert(byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				return "";
			}
			string text = ServerNfo.PreprocessNfoFile(data).TrimEnd();
			return ProcessLines(text);
		}

		private static string ProcessLines(string str)
		{
			if (str == null)
			{
				return "";
			}
			StringBuilder stringBuilder = new StringBuilder();
			string[] array = StringUtil.SplitLines(str);
			foreach (string line in array)
			{
				string text = line;
				// A line of 140 or more characters is cut at its first space at index 120 or
				// later, and that space is dropped. With no such space before 140, the line is cut
				// hard at 140. Example: a 200-character line with a space at 125 gives a
				// 125-character piece and continues from index 126.
				while (text.Length >= 140)
				{
					int num = text.IndexOf(' ', 120);
					int num2 = 1;
					if (num == -1 || num >= 140)
					{
						num = 140;
						num2 = 0;
					}
					EncodeA(stringBuilder, text.Substring(0, num));
					stringBuilder.Append("\r\n");
					int num3 = num + num2;
					if (num3 >= text.Length)
					{
						break;
					}
					text = text.Substring(num3);
				}
				EncodeA(stringBuilder, text);
				stringBuilder.Append("\r\n");
			}
			return stringBuilder.ToString();
		}

		private static void EncodeA(StringBuilder buf, string txt)
		{
			while (txt.Length > 0)
			{
				int outStart;
				int outLength;
				string text = FindLinkUtil.FindLink(txt, out outStart, out outLength);
				if (text == null)
				{
					EncodeB(buf, txt);
					break;
				}
				string linkText = txt.Substring(outStart, outLength);
				EncodeB(buf, txt.Substring(0, outStart));
				// The href uses the URL returned by FindLink, which may differ from the matched
				// text shown inside the anchor.
				buf.Append("<a href=\"" + HttpUtil.Escape(text) + "\">");
				EncodeB(buf, linkText);
				buf.Append("</a>");
				txt = txt.Substring(outStart + outLength);
			}
		}

		private static void EncodeB(StringBuilder buf, string txt)
		{
			if (txt.Length > 0)
			{
				buf.Append(HttpUtil.Escape(txt).Replace(" ", "&nbsp;"));
			}
		}
	}
}
