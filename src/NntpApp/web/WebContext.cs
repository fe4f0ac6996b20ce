/*
 * Per-request rendering state. It keeps named elements that templates read and a text buffer that
 * elements append to, which Flush sends as UTF-8. The Set overloads decide escaping: strings are
 * HTML-escaped, while SetNoEsc and numbers are stored as they are. Helpers read query parameters,
 * parse numbers and comma lists, and fetch resources and themed templates.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NntpApp.util.httpd;
using System.IO;
using NntpApp.util;

namespace NntpApp.web
{
  public class WebContext
  {
    /// <summary>
    /// Output goes to the response only through Flush, and ClearOutput throws the buffered text
    /// away.
    /// </summary>
    private StringBuilder buf = new StringBuilder();
    private Dictionary<string, WebElement> variables = new Dictionary<string, WebElement>();
    public HttpRequest Request;
    public HttpResponse Response;

    public string Params = "";
    
    public WebContext()
    {
      // The constructor reads WebTheme.Current. Request and Response are still unset here and must
      // be assigned before GetParam or Flush is called.
      Set("themeID", GetThemeID());
      Set("themeName", GetThemeName());
    }

    public int GetThemeID()
    {
      return WebTheme.Current.ID; 
    }

    public string GetThemeName()
    {
      return WebTheme.Current.Name; 
    }

    public void ClearOutput()
    {
      buf.Length = 0;
    }

    public void Set(string name, WebElement value)
    {
      // A later Set with the same name replaces the value. Loops such as WebThumbnails and
      // WebToolbar rely on this to reuse variable names for each row.
      variables[name] = value;
    }

    public void Set(string name, string value)
    {
      Set(name, new TemplateElementTextEsc(value));
    }

    public void SetNoEsc(string name, string value)
    {
      Set(name, new TemplateElementText(value));
    }

    public void Set(string name, long value)
    {
      Set(name, new TemplateElementText(value.ToString()));
    }

    public WebElement Get(string name)
    {
      // A missing name returns null, which TemplateElementVar treats as printing nothing.
      return variables.ContainsKey(name) ? variables[name] : null;
    }

    public void Write(string str)
    {
      if (str != null)
        buf.Append(str);
    }

    public void Flush()
    {
      if (buf.Length > 0)
      {
        // Content-Length is the UTF-8 byte count, not the character count; "ä" counts as 2 bytes.
        // An empty buffer sends nothing and sets no header.
        byte[] data = Encoding.UTF8.GetBytes(buf.ToString());
        Response.Header["Content-Length"] = data.Length.ToString();
        Response.Stream.Write(data, 0, data.Length);
        Response.Stream.Flush();
        buf.Length = 0;
      }
    }

    public string GetResource(string section, string name)
    {
      return new XResource(section).Get(name);
    }

    public string GetResource(string section, string name, string def)
    {
      return new XResource(section).Get(name, def);
    }

    public string GetParam(string name)
    {
      return Request.Params.Get(name);
    }

    public string GetParam(string name, string def)
    {
      string val = GetParam(name);
      if (val == null)
        val = def;
      return val;
    }

    public string[] GetParamList(string name)
    {
      string val = GetParam(name);
      if (val == null)
        return new string[0];

      List<string> list = new List<string>();
      // For example, "1,x,3" gives three strings, of which GetParamLongList keeps 1 and 3. An
      // empty value yields one empty entry, which the numeric lists drop.
      foreach (string item in val.Split(','))
        list.Add(item);

      return list.ToArray();
    }

    public List<long> GetParamLongList(string name)
    {
      List<long> list = new List<long>();

      foreach (string x in GetParamList(name))
      {
        long value;
        if (long.TryParse(x, out value))
          list.Add(value);
      }

      return list;
    }

    public List<int> GetParamIntList(string name)
    {
      List<int> list = new List<int>();

      foreach (string x in GetParamList(name))
      {
        int value;
        if (int.TryParse(x, out value))
          list.Add(value);
      }

      return list;
    }

    public int GetParamInt(string name, int def)
    {
      return StringUtil.ToInt(GetParam(name), def);
    }

    public long GetParamLong(string name, long def)
    {
      return StringUtil.ToLong(GetParam(name), def);
    }

    public bool IsParam(string name)
    {
      return GetParam(name) != null;
    }

    public Template GetTemplate(string name)
    {
      return WebUtil.GetTemplate(name, GetThemeName());
    }
  }
}
