using System;
using System.Collections.Generic;
using System.Reflection;
using NntpApp.config;
using NntpApp.nntp;
using NntpApp.nntp.config;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>Job 3: the config form opens on each of its pages and saves them, the settings load back; scheduler and watch settings open.</summary>
	public class SettingsJobTests
	{
		[Fact]
		public void ConfigFormOpensEveryPageAndItsSettingsLoadBack()
		{
			bool saved = false;
			string nntpServer = null;
			List<string> scheduler = null, watch = null, errors = null;
			JobsWindow.Run(new string[0], main => {
				AppConfig.Instance.SetLogin("", "");
				AppConfig.Instance.Set(NewsServerList.KeyNntpServer, BackendServers.Host);
				errors = JobsWindow.Open(() => {
					ConfigForm form = AppSpecific.Instance.CreateConfigForm();
					form.Show();
					MethodInfo switchTo = typeof(ConfigForm).GetMethod("SwitchTo", BindingFlags.NonPublic | BindingFlags.Instance);
					foreach (ConfigTarget target in Enum.GetValues(typeof(ConfigTarget)))
						switchTo.Invoke(form, new object[] { target });
					saved = form.Save();
				});
				AppConfig.Instance.Init();
				nntpServer = AppConfig.Instance.GetString(NewsServerList.KeyNntpServer, null);
				scheduler = JobsWindow.Open(() => NntpApp.nntp.AppCommandsWindows.Instance.OpenScheduler());
				BackendServers.SignIn("tester", "secret");
				watch = JobsWindow.Open(() => NntpApp.nntp.AppCommandsWindows.Instance.OpenWatchConfig());
			});
			Assert.True(saved, string.Join(",", errors));
			Assert.Equal(BackendServers.Host, nntpServer);
			Assert.Equal(new[] { "SchedulerForm" }, scheduler);
			Assert.Equal(new[] { "WatchCfgForm" }, watch);
		}
	}
}
