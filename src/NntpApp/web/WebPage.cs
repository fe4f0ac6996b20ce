/*
 * Serves as the base class for full pages. A subclass sets Title, SelectedTab and the layout
 * flags, adds its elements, then calls Print. Print fills the page template variables (toolbar,
 * window and page titles, navigation, html tag). It then prints the Header, the added elements
 * through the base list, and the Footer. The nested Navigation prints the menu and marks the entry
 * that matches SelectedTab.
 */
using System;
using NntpApp.util;
using NntpApp.nntp.server;
using NntpApp.nntp;

namespace NntpApp.web
{
	public class WebPage : TemplateElementList
	{
		public string Title = "";
		public SelectedTabEnum SelectedTab = SelectedTabEnum.None;
		public bool UsingColumnLayout = false;
		public bool ShowProgressInTitle = false;
		public WebToolbar Toolbar = new WebToolbar();

		/// <summary>
		/// Reassigned on every Print call.
		/// </summary>
		private Template template;

		public WebPage()
		{
		}

		public override void Print(WebContext ctx)
		{
			template = ctx.GetTemplate("page");
			ctx.Set("Toolbar", Toolbar);
			ctx.Set("WindowTitle", GetWindowTitle());
			ctx.Set("PageTitle", Title);
			ctx.Set("Navigation", new Navigation(SelectedTab));
			if (UsingColumnLayout)
			{
				ctx.SetNoEsc("htmlTag", "<html class=\"complete\">");
			}
			else
			{
				ctx.SetNoEsc("htmlTag", "<html>");
			}
			template.Include(ctx, "Header");
			base.Print(ctx);
			template.Include(ctx, "Footer");
		}

		/// <summary>
		/// Example: Title "Wizard", app name "App" and progress 42 give "42% - Wizard - App".
		/// Progress of 0 or less is left out.
		/// </summary>
		private string GetWindowTitle()
		{
			string text = nntp.server.Partner.Instance.GetAppName();
			if (StringUtil.IsNotEmpty(Title))
			{
				text = Title + " - " + text;
			}
			if (ShowProgressInTitle)
			{
				int progressPercent = ServerStatus.Instance.GetStatistics().ProgressPercent;
				if (progressPercent > 0)
				{
					text = progressPercent + "% - " + text;
				}
			}
			return text;
		}

		/// <summary>
		/// Exposes the content-box fragments of the page template as context variables for
		/// templates that use them.
		/// </summary>
		public void InitContentBox(WebContext ctx)
		{
			Template template = ctx.GetTemplate("page");
			ctx.Set("contentBoxBegin", template.Get("ContentBoxBegin"));
			ctx.Set("contentBoxEnd", template.Get("ContentBoxEnd"));
			ctx.Set("contentBoxFiller", template.Get("ContentBoxFiller"));
		}

		private class Navigation : WebElement
		{
			private Template template;

			private SelectedTabEnum selectedTab;

			public Navigation(SelectedTabEnum selectedTab)
			{
				this.selectedTab = selectedTab;
			}

			public override void Print(WebContext ctx)
			{
				template = ctx.GetTemplate("navigation");
				template.Include(ctx, "Begin");
				Add(ctx, "/newsgroups", "cp-newsgroups", ctx.GetResource("Toolbar", "bNewsgroups"), selectedTab == SelectedTabEnum.Newsgroups);
				Add(ctx, "/search", "cp-search", ctx.GetResource("Toolbar", "bSearch"), selectedTab == SelectedTabEnum.Search);
				Add(ctx, "/transferlist", "cp-transfer", ctx.GetResource("Toolbar", "bTransfer"), selectedTab == SelectedTabEnum.Transferlist);
				Add(ctx, "/wizard", "cp-wizard", ctx.GetResource("Toolbar", "bAutoDownload"), selectedTab == SelectedTabEnum.Wizard);
				// When downloads are paused, this entry links to pause_off and shows as selected.
				// Otherwise it links to pause_on.
				Add(ctx, LinkCmd(ctx, AppEvents.IsPaused ? "pause_off" : "pause_on"), "cp-stop", ctx.GetResource("Toolbar", "bPause"), AppEvents.IsPaused);
				Add(ctx, "/settings", "cp-configure", ctx.GetResource("Toolbar", "bSettings"), selectedTab == SelectedTabEnum.Settings);
				Add(ctx, "/newsgroups?web=memberarea", "cp-memberarea", ctx.GetResource("Toolbar", "bMemberArea"), selectedTab == SelectedTabEnum.MemberArea);
				Add(ctx, "/newsgroups?web=help", "cp-help", ctx.GetResource("Toolbar", "bHelp"), selectedTab == SelectedTabEnum.Help);
				// Shown only for non-trial accounts. Exactly one of the two entries is selected,
				// depending on the flatrate setting.
				if (!AppConfig.Instance.IsTrialAccount)
				{
					bool flatrateActivated = AppConfig.Instance.GetFlatrateActivated();
					Add(ctx, LinkCmd(ctx, "flatrate_off"), "cp-highspeed", "High Speed", !flatrateActivated);
					Add(ctx, LinkCmd(ctx, "flatrate_on"), "cp-freedownload", "Free Download", flatrateActivated);
				}
				template.Include(ctx, "End");
			}

			private string LinkCmd(WebContext ctx, string cmd)
			{
				// The r parameter carries the current request URI, escaped. The t parameter makes
				// each rendered link unique.
				return "/cmd/" + cmd + "?r=" + HttpUtil.Escape(ctx.Request.RequestURI) + "&t=" + DateTime.Now.Ticks;
			}

			private void Add(WebContext ctx, string link, string cls, string caption)
			{
				Add(ctx, link, cls, caption, false);
			}

			/// <summary>
			/// Each call overwrites Link, Class and Caption in the shared context before including
			/// the item fragment.
			/// </summary>
			private void Add(WebContext ctx, string link, string cls, string caption, bool selected)
			{
				ctx.Set("Link", link);
				ctx.Set("Class", cls);
				ctx.Set("Caption", caption);
				if (selected)
				{
					template.Include(ctx, "ItemSelected");
				}
				else
				{
					template.Include(ctx, "Item");
				}
			}
		}
	}
}
