/*
 * Renders the auto-download wizard page, a table of the download manager's current tasks with a
 * toolbar of commands. Print first handles any command in the "cmd" request parameter. Every
 * command ends by throwing a WebRedirect, so the table is only built for plain page views.
 * Commands act on the tasks whose IDs arrive in the "ID" parameters. The checkbox column emits
 * those same task IDs, and FindTasks matches them back against the manager's live task list.
 */
using System;
using System.Collections.Generic;
using NntpApp.util;
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.nntp.autodl;

namespace NntpApp.web
{
	public class ViewWizard : WebPage
	{

		/// <summary>
		/// Setting ShowProgressInTitle makes the base page put the overall progress percentage in
		/// front of the window title.
		/// </summary>
		public ViewWizard()
		{
			SelectedTab = SelectedTabEnum.Wizard;
			ShowProgressInTitle = true;
		}

		public override void Print(WebContext ctx)
		{
			// This must run before anything is added to the page, because a handled command leaves
			// Print through the thrown redirect.
			ProcessCommands(ctx);

			Title = ctx.GetResource("Application", "tab_wizard");

			Template template = ctx.GetTemplate("wizard");

			InitToolbar(ctx);

			List<DownloadTask> tasks = AutoDownloadManager.Instance.GetTasks();
			ctx.Set("list", GetTaskList(ctx, tasks));

			Add(template.Get("Main"));

			base.Print(ctx);
		}

		private WebElement GetTaskList(WebContext ctx, List<DownloadTask> tasks)
		{
			WebTable<DownloadTask> webTable = new WebTable<DownloadTask>(tasks);
			webTable.AddColumnCheckbox("", delegate(DownloadTask task)
			{
				return task.ID.ToString();
			});
			webTable.AddColumnImage("", "20px", delegate(DownloadTask task)
			{
				return GetIcon(task);
			});
			webTable.AddColumn(GetRes(ctx, "col_name"), delegate(DownloadTask task)
			{
				// The label's for attribute uses the task ID, the same value the checkbox column
				// returns. The ID is numeric, so only the name needs escaping.
				return "<label for=\"" + task.ID + "\">" + HttpUtil.Escape(task.Name) + "</label>";
			});
			webTable.AddColumn(GetRes(ctx, "col_size"), delegate(DownloadTask task)
			{
				// A size of zero or less leaves the cell blank.
				long num = task.Size;
				if (num <= 0L)
				{
					return "";
				}
				return WebNntpUtil.FormatSize(num);
			});
			webTable.AddColumn(GetRes(ctx, "col_found"), delegate(DownloadTask task)
			{
				// Values above 100 show as full plus the surplus, e.g. 130 becomes "100% / 30%".
				int availablePercent = task.AvailablePercent;
				if (availablePercent <= 100)
				{
					return availablePercent + "%";
				}
				return "100% / " + (availablePercent - 100) + "%";
			});
			webTable.AddColumn(GetRes(ctx, "col_status"), delegate(DownloadTask task)
			{
				string status;
				XColor color;
				DownloadWizardUtil.GetDownloadTaskStatus(task, out status, out color);
				// Black status text is escaped as plain text, and any other colour goes through
				// FormatColor.
				if (color != XColor.Black)
				{
					return WebNntpUtil.FormatColor(status, color);
				}
				return HttpUtil.Escape(status);
			});
			webTable.AddColumn(GetRes(ctx, "col_complete"), delegate(DownloadTask task)
			{
				// Progress is capped at 100, and a negative value such as -1 shows an empty cell.
				int num = task.Progress;
				num = Math.Min(100, num);
				if (num >= 0)
				{
					return num + "%";
				}
				return "";
			});
			return webTable;
		}

		private string GetRes(WebContext ctx, string entry)
		{
			return ctx.GetResource("Download Wizard", entry);
		}

		private void ProcessCommands(WebContext ctx)
		{
			// At most one branch matches, since all compare the same string. Any non-empty value,
			// including an unknown one, still ends in the redirect.
			string param = ctx.GetParam("cmd");
			if (StringUtil.IsNotEmpty(param))
			{
				if (param == "pause")
				{
					CmdPause(ctx);
				}
				if (param == "cancel")
				{
					CmdCancel(ctx);
				}
				if (param == "comments")
				{
					CmdComments(ctx);
				}
				if (param == "restart")
				{
					CmdRestart(ctx);
				}
				throw new WebRedirect("/wizard");
			}
		}

		private void InitToolbar(WebContext ctx)
		{
			Toolbar.AddCmd("toolbar-pause", ctx.GetResource("Download Wizard", "bPause"), "pause");
			Toolbar.AddCmd("toolbar-cancel", ctx.GetResource("Download Wizard", "bCancel"), "cancel");
			Toolbar.AddCmd("toolbar-comment", ctx.GetResource("Download Wizard", "bComments"), "comments");
			Toolbar.AddCmd("toolbar-refresh", ctx.GetResource("Download Wizard", "miRestart"), "restart");
		}

		/// <summary>
		/// Pause takes precedence over every state. States not listed here get null, meaning no
		/// icon.
		/// </summary>
		private string GetIcon(DownloadTask task)
		{
			DownloadState state = task.State;
			if (task.Pause)
			{
				return "pause_small.png";
			}
			if (state == DownloadState.Incomplete)
			{
				return "incomplete3.png";
			}
			if (state == DownloadState.Requested || state == DownloadState.FillingWait || state == DownloadState.FillingWaitForPar)
			{
				return "requested2.png";
			}
			if (state == DownloadState.Complete)
			{
				return "folder.png";
			}
			if (state == DownloadState.Init || state == DownloadState.Searching || state == DownloadState.Waiting)
			{
				return "search_small.png";
			}
			return null;
		}

		/// <summary>
		/// Acts as a toggle. If any selected task is running, all selected tasks are paused except
		/// complete ones. If every selected task is already paused, all of them are resumed.
		/// Example: A paused and B running gives pause = true, so both end up paused. With no
		/// selection, nothing happens.
		/// </summary>
		private void CmdPause(WebContext ctx)
		{
			bool pause = false;
			List<DownloadTask> list = FindTasks(ctx);
			foreach (DownloadTask task in list)
			{
				if (!task.Pause)
				{
					pause = true;
					break;
				}
			}
			foreach (DownloadTask task2 in list)
			{
				if (!pause || task2.State != DownloadState.Complete)
				{
					AutoDownloadManager.Instance.PauseTask(task2, pause);
				}
			}
		}

		private void CmdCancel(WebContext ctx)
		{
			foreach (DownloadTask item in FindTasks(ctx))
			{
				AutoDownloadManager.Instance.RemoveTask(item, false);
			}
		}

		/// <summary>
		/// Redirects to the comments view of the first selected task with a known thread ID. If
		/// there is none, the caller's redirect to /wizard applies.
		/// </summary>
		private void CmdComments(WebContext ctx)
		{
			foreach (DownloadTask item in FindTasks(ctx))
			{
				if (item.KnownThreadID > 0)
				{
					throw new WebRedirect("/garnefen/" + item.KnownThreadID + "?view=comments");
				}
			}
		}

		private void CmdRestart(WebContext ctx)
		{
			foreach (DownloadTask item in FindTasks(ctx))
			{
				// Complete tasks are left alone, so only unfinished tasks restart.
				if (item.State != DownloadState.Complete)
				{
					AutoDownloadManager.Instance.RestartTask(item);
				}
			}
		}

		/// <summary>
		/// IDs that no longer match a current task are dropped. The result follows the order of the
		/// request's IDs, and a repeated ID yields the task twice.
		/// </summary>
		private List<DownloadTask> FindTasks(WebContext ctx)
		{
			Dictionary<long, DownloadTask> dictionary = new Dictionary<long, DownloadTask>();
			foreach (DownloadTask task in AutoDownloadManager.Instance.GetTasks())
			{
				dictionary[task.ID] = task;
			}
			List<DownloadTask> list = new List<DownloadTask>();
			foreach (long paramLong in ctx.GetParamLongList("ID"))
			{
				if (dictionary.ContainsKey(paramLong))
				{
					list.Add(dictionary[paramLong]);
				}
			}
			return list;
		}
	}
}
