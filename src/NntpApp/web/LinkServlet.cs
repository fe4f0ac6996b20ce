/*
 * Handles /link/ URLs by parsing the rest of the request URI with LinkFactory. A thread link with
 * exactly one ID is redirected with a 302 to /garnefen/ plus that ID. For any other link this
 * method sets no status at all.
 */
using NntpApp.util.httpd;
using NntpApp.nntp;

namespace NntpApp.web
{
  class LinkServlet : HttpServlet
  {
    public const string Prefix = "/link/";

    public LinkServlet()
    {
    }

    public override void Run(HttpRequest req, HttpResponse res)
    {
      string link = req.RequestURI.Substring(Prefix.Length);

      Link l = LinkFactory.Instance.ParseLink(link);
      if (l == null)
        return;

      if (l.IsThreadLink)
      {
        if (l.IDs.Length == 1)
          Redirect(res, "/garnefen/" + l.ID);
      }
    }

    private static void Redirect(HttpResponse res, string path)
    {
      res.SetStatus(302, "Found");
      res.Header["Location"] = path;
    }
  }
}
