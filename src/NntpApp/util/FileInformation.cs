/*
 * Holds a file's icon and a readable file-type description; both fields start null.
 */
using System.Drawing;

namespace NntpApp.util
{
	public class FileInformation
	{
		public Icon Icon = null;
		public string HumanReadableFileType = null;
	}
}
