/*
 * Base request handler: Run does nothing unless a subclass overrides it.
 */
using System.Net.Sockets;

namespace NntpApp.util.httpd {
    public class HttpServlet {
	 public virtual void Run (HttpRequest req, HttpResponse res) {
	 }
    }
}
