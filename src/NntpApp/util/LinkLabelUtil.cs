/*
 * Finds link spans in a string with LinkUtil, and EnableLinks adds the spans found in a
 * LinkLabel's text to its Links.
 */
using System.Collections.Generic;

using System.Windows.Forms;

namespace NntpApp.util
{
	public class LinkLabelUtil
	{
		public LinkLabelUtil()
		{
		}

		public static List<LinkLabel.Link> FindLinks(string str)
		{
			int currentIndex = 0;
			List<LinkLabel.Link> result = new List<LinkLabel.Link>();
			while (true)
			{
				if (StringUtil.IsEmpty(str))
				{
					break;
				}
				int linkStartIdx = LinkUtil.FindLinkStart(str);
				if (linkStartIdx == -1)
				{
					break;
				}
				// currentIndex keeps the offset into the original text while str is trimmed, and
				// linkEndIdx serves as the link length. For example, a start at 4 and an end at 8
				// give Link(4, 8), and the search resumes at offset 12.
				currentIndex += linkStartIdx;
				str = str.Substring(linkStartIdx);
				int linkEndIdx = LinkUtil.FindLinkEnd(str, 0);
				if (linkEndIdx == -1)
				{
					break;
				}
				result.Add(new LinkLabel.Link(currentIndex, linkEndIdx));
				currentIndex += linkEndIdx;
				str = str.Substring(linkEndIdx);
			}
			return result;
		}
		
		public static void EnableLinks(System.Windows.Forms.LinkLabel l)
		{
			List<LinkLabel.Link> links = FindLinks(l.Text);
			foreach (LinkLabel.Link link in links)
			{
				l.Links.Add(link);
			}
		}
	}
}
