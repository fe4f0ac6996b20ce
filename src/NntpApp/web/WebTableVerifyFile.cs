/*
 * Renders files under verification as a table with icon, escaped filename and size columns. The
 * headers come from the PAR resource section, and the WebTable base draws the rows.
 */
using System.Collections.Generic;
using NntpApp.nntp.verify;

namespace NntpApp.web
{
  class WebTableVerifyFile : WebTable<VerifyFileInfo>
  {
    public WebTableVerifyFile(List<VerifyFileInfo> files)
      : base(files)
    {
    }

    public override void Print(WebContext ctx)
    {
      AddColumnImage("", "20px", delegate(VerifyFileInfo info) { return WebNntpUtil.GetFileIcon(info.Filename); });

      AddColumn(ctx.GetResource("PAR", "col_filename"), delegate(VerifyFileInfo info) { return util.HttpUtil.Escape(info.Filename); });

      AddColumn(ctx.GetResource("PAR", "col_size"),
        delegate(VerifyFileInfo info)
        {
          // A size of 0 or less shows an empty cell.
          return info.Size > 0 ? WebNntpUtil.FormatSize(info.Size) : "";
        });

      base.Print(ctx);
    }
  }
}
