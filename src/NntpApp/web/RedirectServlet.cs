/*
 * Sends the browser on to the http or https address that follows the redirect prefix in the
 * request URI, using a 302 with a Location header, or answers 404 when no address is found or the
 * referring page fails the check.
 */
using System;
using NntpApp.util.httpd;

namespace NntpApp.web
{
  public class RedirectServlet : HttpServlet
  {
    public const string Prefix = "/redirect/";

    public RedirectServlet()
    {
    }

    public override void Run(HttpRequest req, HttpResponse res)
    {
      string link = GetLink(req);
      if (link == null)
      {
        res.SetStatus(404, "Not found");
        return;
      }

      res.SetStatus(302, "Found");
      res.Header["Location"] = link;
    }

    private string GetLink(HttpRequest req)
    {
      string uri = req.RequestURI;
      int pos = uri.IndexOf(Prefix);
      if (pos == -1)
        return null;
      uri = uri.Substring(pos + Prefix.Length);

      if (!uri.StartsWith("http://") && !uri.StartsWith("https://"))
        return null;

      // Only a link on one of this server's own pages is sent on.
      string referer = req.Header["Referer"];
      if (referer == null || !referer.StartsWith("http://" + req.Header["Host"] + "/"))
        return null;

      return uri;
    }
  }
}
