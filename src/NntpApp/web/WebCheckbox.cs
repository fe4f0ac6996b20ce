/*
 * Writes one checkbox whose name and id are both the escaped name, checked if asked for. When the
 * caption is not empty, a label follows that points at the checkbox through for, so clicking the
 * caption toggles it. All markup goes to the context in a single Write.
 */
using System.Text;

using NntpApp.util;

namespace NntpApp.web
{
    public class WebCheckbox : WebElement
    {
        private string name;
        private string caption;
        private bool isChecked;

        public WebCheckbox(string name, string caption, bool isChecked)
        {
            this.name = name;
            this.caption = caption;
            this.isChecked = isChecked;
        }

        public override void Print(WebContext ctx)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("<input type=\"checkbox\" name=\"");
            sb.Append(HttpUtil.Escape(name));
            sb.Append("\" id=\"");
            sb.Append(HttpUtil.Escape(name));
            sb.Append("\"");

            if (isChecked)
                sb.Append(" checked");

            sb.Append(">");

            if (StringUtil.IsNotEmpty(caption))
            {
                sb.Append("<label for=\"");
                sb.Append(HttpUtil.Escape(name));
                sb.Append("\">");
                sb.Append(HttpUtil.Escape(caption));
                sb.Append("</label>");
            }

            ctx.Write(sb.ToString());
        }
    }
}
