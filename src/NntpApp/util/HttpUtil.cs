/*
 * Reads one line from a stream byte by byte, skipping every carriage return and ending at a line
 * feed.
 */
using System.IO;
using System.Text;

namespace NntpApp.util {
    public partial class HttpUtil {
	private HttpUtil () {}

        public static string ReadLine (Stream stream) {
	    StringBuilder sb = new StringBuilder ();
	    int c;
	    while (true) {
		c = stream.ReadByte ();
		// A stream that ends before any line feed throws, and the partial text is dropped.
		if (c == -1) {
		    throw new EndOfStreamException ();
		}
		if (c == '\r') continue;
		if (c == '\n') {
		    break;
		}
		// Each byte becomes one char, so multi-byte text is not decoded.
		sb.Append ((char) c);
	    }
	    return sb.ToString ();
	}
    }
}
