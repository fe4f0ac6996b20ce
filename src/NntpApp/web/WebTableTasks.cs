/*
 * Renders the task list as a table. Print registers columns for a checkbox keyed by task ID, a
 * state icon, the queue text, status, size, date and newsgroup, then lets the WebTable base draw
 * the rows.
 */
using System;
using System.Collections.Generic;
using NntpApp;
using NntpApp.nntp;
using NntpApp.task;
using NntpApp.util;

namespace NntpApp.web
{
  class WebTableTasks : WebTable<Task>
  {
    public WebTableTasks(List<Task> tasks)
      : base(tasks)
    {
    }

    public override void Print(WebContext ctx)
    {
      AddColumnCheckbox("", delegate(Task task) { return task.ID.ToString(); });

      AddColumnImage("", "20px",
        delegate(Task task)
        {
          // A cancel takes precedence over a pause, and a pause over the task's own icon.
          if (task.Canceled)
            return "delete2.png";
          else if (task.Paused)
            return "pause_small.png";
          else
            return WebImages.Get(task.GetIcon());
        });

      AddColumn(GetRes(ctx, "col_queue"),
        delegate(Task task) { return "<label for=\"" + task.ID + "\">" + HttpUtil.Escape(task.QueueText) + "</label>"; });

      AddColumn(GetRes(ctx, "col_status"),
        delegate(Task task)
        {
          // Status precedence: a paused task or a global pause shows paused. Otherwise a progress
          // of 0 or more shows a percentage, so 42 shows "42%". A negative progress shows active
          // once DateStarted is set, and waiting before that.
          if (task.Paused || AppEvents.IsPaused)
            return GetRes(ctx, "status_paused");
          else if (task.Progress >= 0)
            return (task.Progress + "%");
          else
            return task.DateStarted != DateTime.MinValue ? GetRes(ctx, "status_active") : GetRes(ctx, "status_wait");
        });

      AddColumn(GetRes(ctx, "col_size"),
        delegate(Task task)
        {
          long size = task.Size;
          // A size of 0 or less, and a date equal to DateTime.MinValue, render as empty cells.
          return size > 0 ? WebNntpUtil.FormatSize(size) : "";
        });

      AddColumn(GetRes(ctx, "col_date"),
        delegate(Task task)
        {
          DateTime date = task.Date;
          return date != DateTime.MinValue ? WebNntpUtil.FormatDate(date) : "";
        });

      AddColumn(GetRes(ctx, "col_newsgroup"),
        delegate(Task task)
        {
          return WebNntpUtil.FormatNewsgroup(task.Newsgroup);
        });

      base.Print(ctx);
    }

    /// <summary>
    /// All column headers and status words come from the "Transferlist Tab" resource section.
    /// </summary>
    private static string GetRes(WebContext ctx, string name)
    {
      return ctx.GetResource("Transferlist Tab", name);
    }
  }
}
