/*
 * Renders the transfer list page and applies toolbar commands to the tasks the user selected. The
 * `cmd` parameter is processed before the task table is built, so the page shows the result of the
 * command. Each command resolves its targets from the `ID` parameters, matched against the
 * currently visible tasks.
 */
using System.Collections.Generic;

using NntpApp.task;

namespace NntpApp.web {
  public class ViewTransferList : WebPage {
    public ViewTransferList() {
      SelectedTab = SelectedTabEnum.Transferlist;
      ShowProgressInTitle = true;
    }

    public override void Print(WebContext ctx) {
      Template template = ctx.GetTemplate("transferlist");
      // Runs before the list is read so that cancels, moves and pauses show up in the same
      // response.
      ProcessCommand(ctx);

      Title = ctx.GetResource("Application", "tab_transfer");

      ctx.Set("list", new WebTableTasks(TaskManager.Instance.GetVisibleTasks()));
      InitToolbar(ctx);

      Add(template.Get("Main"));

      base.Print(ctx);
    }

    private void InitToolbar(WebContext ctx) {
      // The first two buttons run client-side selection scripts. The `AddCmd` buttons submit `cmd`
      // values that `ProcessCommand` recognises.
      Toolbar.Add("toolbar-checkall", ctx.GetResource("Web", "select_all"), "javascript:checkAll(f.ID)");
      Toolbar.Add("toolbar-checkrange", ctx.GetResource("Web", "select_range"), "javascript:checkRange(f.ID)");
      Toolbar.AddCmd("toolbar-cancel", GetRes(ctx, "bCancel"), "cancel");
      Toolbar.AddCmd("toolbar-up", GetRes(ctx, "bMoveUp"), "move_up");
      Toolbar.AddCmd("toolbar-down", GetRes(ctx, "bMoveDown"), "move_down");
      Toolbar.AddCmd("toolbar-pause", GetRes(ctx, "bPause"), "pause");
    }

    private static string GetRes(WebContext ctx, string name) {
      return ctx.GetResource("Transferlist Tab", name);
    }

    private void ProcessCommand(WebContext ctx) {
      string cmd = ctx.GetParam("cmd");
      // A missing or unrecognised command is ignored, and the page just renders.
      if (cmd != null) {
        if (cmd == "cancel")
          CmdCancel(ctx);
        else if (cmd == "move_up")
          CmdMoveUp(ctx);
        else if (cmd == "move_down")
          CmdMoveDown(ctx);
        else if (cmd == "pause")
          CmdPause(ctx);
      }
    }

    /// <summary>
    /// Ids that are not among the visible tasks are dropped silently. The result follows the order
    /// of the `ID` parameters, and a repeated id appears again.
    /// </summary>
    private List<Task> GetTasks(WebContext ctx) {
      List<Task> tasks = TaskManager.Instance.GetVisibleTasks();
      // convert to id map
      Dictionary<long, Task> map = new Dictionary<long, Task>();
      foreach (Task task in tasks)
        map[task.ID] = task;

      // get ids from params
      List<Task> retVal = new List<Task>();

      foreach (long id in ctx.GetParamLongList("ID"))
        if (map.ContainsKey(id))
          retVal.Add(map[id]);

      return retVal;
    }

    private void CmdCancel(WebContext ctx) {
      foreach (Task task in GetTasks(ctx))
        task.Canceled = true;
    }

    private void CmdMoveUp(WebContext ctx) {
      List<Task> tasks = GetTasks(ctx);
      TaskDownloadScheduler.Instance.MoveTasks(tasks, true);
    }

    private void CmdMoveDown(WebContext ctx) {
      List<Task> tasks = GetTasks(ctx);
      TaskDownloadScheduler.Instance.MoveTasks(tasks, false);
    }

    private void CmdPause(WebContext ctx) {
      List<Task> tasks = GetTasks(ctx);

      // check, wether we should switch to pause or unpause
      bool allPaused = true;
      foreach (Task task in tasks)
        if (!task.Paused) {
          allPaused = false;
          break;
        }

      // pause or unapuse
      foreach (Task task in tasks) {
        // Tasks that cannot be paused are left as they are.
        if (task.CanBePaused)
          task.Paused = !allPaused;
      }
    }
  }
}
