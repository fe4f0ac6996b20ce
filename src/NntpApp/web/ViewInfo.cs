/*
 * Renders the info tab: application name and version, account status, transfer statistics and a
 * category search box. A submitted search ends the request with a redirect to the search page
 * instead.
 */
using System;
using NntpApp.nntp.server;
using NntpApp.util;

namespace NntpApp.web
{

    //
    // =====================
    // TAB INFO
    // =====================
    //
    public class ViewInfo: WebElement
    {
        public ViewInfo() 
        {
        }

        public override void Print(WebContext ctx)
        {
            // A search runs on the do_search flag or a non-empty q. Keywords are escaped, MUSIC
            // and BOOK are searched as files, and every other category as threads.
            if (ctx.IsParam("do_search") || StringUtil.IsNotEmpty(ctx.GetParam("q"))) {
                String keywords = ctx.GetParam("q", "");
                String category = ctx.GetParam("category", "");
                String type = "garnefen";
                if (category == "MUSIC" || category == "BOOK") {
                    type = "file";
                }
                throw new WebRedirect("/search?q=" + HttpUtil.Escape(keywords) +
                        "&category=" + category + "&type=" + type + "&search=true");
            }
            
            Template template = ctx.GetTemplate("info");
            ctx.Set("appName", Partner.Instance.GetAppName());
            ctx.Set("version", Partner.Instance.GetVersion());
            
            ServerStatus.Statistics stat = ServerStatus.Instance.GetStatistics();
            ctx.Set("accountStatus", stat.AccountStatus);
            ctx.SetNoEsc("sizeReceived", WebNntpUtil.FormatSize(stat.BytesReceived));
            // A negative progress percent means there is none to show, so the value is null. A
            // missing time-left text is shown as "-".
            ctx.Set("progress", stat.ProgressPercent < 0 ? null : stat.ProgressPercent.ToString());
            ctx.SetNoEsc("sizeLeft", WebNntpUtil.FormatSize(stat.SizeLeft));
            ctx.SetNoEsc("speed", WebNntpUtil.FormatColor(stat.SpeedText, stat.SpeedColor));
            ctx.Set("timeLeft", stat.TimeLeftText == null ? "-" : stat.TimeLeftText);

            ctx.Set("category", ViewSearch.GetCategoriesCombo(ctx, true));
            template.Include(ctx, "Main");
        }
    }

}
