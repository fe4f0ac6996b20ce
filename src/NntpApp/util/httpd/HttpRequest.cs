/*
 * Holds the parts of one HTTP request as public fields, which a servlet's Run receives.
 */
using System;
using System.Net.Sockets;
using System.IO;

namespace NntpApp.util.httpd {
    public class HttpRequest {
	public String RequestURI;
	public String Method;
	public String Version;
	public HttpHeader Header;
	public HttpParams Params;
	public string Path;
	public string QueryString;
	public string RemoteAddress;
    }
}
