using System;
using System.Threading;
using System.Collections.Generic;

#if WXWIDGETS
using wx;
#endif

namespace NntpApp.nntp.watch
{
	//***************************************************************
	public class WatchCheckThread
	{
		/// <summary>
		/// Created on first use of the class; the constructor alone starts the polling thread, so
		/// Init exists only to force that load.
		/// </summary>
		public static WatchCheckThread Instance = new WatchCheckThread();

		//============================================================
		private WatchCheckThread()
		{
			// The hourly check runs only under the Windows or Mac GUI; elsewhere no thread is
			// started.
			if ( util.PlatformSpecific.Instance.IsWindowsGUI
					|| util.PlatformSpecific.Instance.IsMacGUI )
			{
				util.ThreadUtil.StartThread( msgs.mr.Mh,
						new ThreadStart( Loop ) );
			}
		}

		//============================================================
		public void Init()
		{
		}

		//============================================================
		private delegate void DelegateGetWatchResults( List<WatchResult> list,
				bool p1, bool p2 );

		//============================================================
		private void Loop()
		{
			// Waits 10 seconds after start-up before the first check.
			Thread.Sleep( new TimeSpan( 0, 0, 10 ) );

			while ( true )
			{
				try
				{
					SearchWatches();

                    // Sleep 1 hour
					Thread.Sleep( new TimeSpan( 0, 60, 0 ) );
				}
				catch ( ThreadAbortException )
				{
					// Abort or interrupt ends the loop for good; any other failure is logged and
					// retried after one minute instead of one hour.
					break;
				}
				catch ( ThreadInterruptedException )
				{
					break;
				}
				catch ( Exception e )
				{
					AppLog.Log( e );

                    // Sleep 1 minute
					Thread.Sleep( new TimeSpan( 0, 1, 0 ) );
				}
			}
		} // Loop

		//============================================================
		private void SearchWatches()
		{
			try
			{
				if ( ! AppConfig.Instance.IsAccountConfigured )
				{
					return;
				}

				// Skips the check while a results window is already open, so a second one is not
				// stacked on top.
				if ( WatchResultsForm.Instance != null )
				{
					return;
				}

				List<WatchResult> wrs;
				using ( server.RpcClient rc = new server.RpcClient() )
				{
					// The list is handed to the UI thread below, so it must not be touched here
					// afterwards.
					wrs = rc.WatchResults( true, true );
				}

				if ( wrs.Count == 0 )
				{
					return;
				}

				if ( ! ZalraDor.forms.ZalraDorForm.Instance.IsDisposed )
				{
					// Results are opened on the main form's UI thread; this thread must never
					// touch controls directly.
					ZalraDor.forms.ZalraDorForm.Instance.BeginInvoke(
							new DelegateGetWatchResults(
									nntp.AppCommandsWindows.Instance.OpenWatchResults ),
							wrs, true, true );
				}
			}
			catch ( ThreadInterruptedException )
			{
				// Rethrown so Loop can end the thread instead of this method logging them as
				// ordinary errors.
				throw;
			}
			catch ( ThreadAbortException )
			{
				throw;
			}
			catch ( Exception e )
			{
				AppLog.Log( e );
			}
		} // SearchWatches
	} // WatchCheckThread
} // NntpApp.nntp.watch
