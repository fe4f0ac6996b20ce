/*
 * Serves themed static resources under /res/. The first path segment picks the theme and the file
 * extension picks the content type. The bytes are then read from ResourceData. A failure at any of
 * these steps ends in a 404 before headers are set, and a successful response carries its length
 * and five-day caching headers.
 */
using System;
using NntpApp.util.httpd;
using NntpApp.util;

namespace NntpApp.web
{
  public class ResourceServlet : HttpServlet
  {
    public const string PathPrefix = "/res/";

    public ResourceServlet()
    {
    }

    public override void Run(HttpRequest req, HttpResponse res)
    {
      string theme;
      string filename = GetFilename(req, out theme);
      if (filename == null || theme == null)
      {
        res.SetStatus(404, "Not found");
        return;
      }

      string contentType = GetContentType(filename);
      if (contentType == null)
      {
        res.SetStatus(404, "Unknown filetype");
        return;
      }

      byte[] data = ResourceData.Instance.GetData(filename, theme);
      if (data == null)
      {
        res.SetStatus(404, "Not found");
        return;
      }

      res.Header["Content-Type"] = contentType;
      res.Header["Content-Length"] = data.Length.ToString();

      res.Header["Expires"] = Rfc822Date.Format(DateTime.Now.AddDays(5));
      // The max-age is 24 * 3600 * 5 = 432000 seconds, which matches the Expires date set five
      // days ahead.
      res.Header["Cache-Control"] = "max-age=" + (24 * 3600 * 5); // 5 days cache

      res.Stream.Write(data, 0, data.Length);
    }

    /// <summary>
    /// Get the filename
    /// </summary>
    /// <param name="req">HTTP-request</param>
    /// <param name="theme">theme</param>
    /// <returns>filename or null</returns>
    private string GetFilename(HttpRequest req, out string theme)
    {
      theme = null;
      string filename = req.Path;
      // A path outside /res/ yields null, and Run answers 404.
      if (!filename.StartsWith(PathPrefix))
        return null;
      filename = filename.Substring(PathPrefix.Length);

      // For example, "/res/2/style.css" gives theme Mac and filename "style.css". A first segment
      // other than "1/" or "2/" returns null with theme also null.
      if (filename.StartsWith("1/"))
      {
        theme = "Vista";
        return filename.Substring(2);
      }
      else if (filename.StartsWith("2/"))
      {
        theme = "Mac";
        return filename.Substring(2);
      }

      return null;
    }

    /// <summary>
    /// Get safe content-type for filename.
    /// </summary>
    /// <param name="filename">filename</param>
    /// <returns>content-type</returns>
    private string GetContentType(string filename)
    {
      // Lowercasing lets ".PNG" match. An extension missing from this list returns null, which Run
      // turns into 404 "Unknown filetype".
      filename = filename.ToLower();

      if (filename.EndsWith(".gif"))
        return "image/gif";
      else if (filename.EndsWith(".jpg") || filename.EndsWith(".jpeg"))
        return "image/jpeg";
      else if (filename.EndsWith(".png"))
        return "image/png";
      else if (filename.EndsWith(".css"))
        return "text/css";
      else if (filename.EndsWith(".ico"))
        return "image/x-icon";
      else if (filename.EndsWith(".js"))
        return "text/javascript";
      else if (filename.EndsWith(".htc"))
        return "text/x-component";

      return null;
    }
  }
}
