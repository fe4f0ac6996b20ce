/*
 * Row layer for DownloadTask items that only ever shows the show-files button, and only for a
 * Finished task; clicking it opens the output folder and hands an existing par file to the par2
 * repair manager.
 */
using NntpApp.nntp.autodl;
using NntpApp.nntp.server;
using NntpApp.util;

namespace NntpApp.controls.tablelayer
{
	public class DownloadTaskLayerElement : LayerElement<DownloadTask>
	{
		public DownloadTaskLayerElement()
		{
		}

		protected override LayerElement<DownloadTask>.State GetState(DownloadTask Item)
		{
			return Item.State == DownloadState.Finished ? LayerElement<DownloadTask>.State.ShowFilesButton : LayerElement<DownloadTask>.State.Nothing;
		}

		protected override int GetProgress(DownloadTask Item)
		{
			// GetState never returns ProgressBar here, so Refresh never asks for this value.
			return 0;
		}

		protected override void ShowFiles(DownloadTask Item)
		{
			if (Item.State == DownloadState.Finished && Item.OutFolder != null) {
				WinUtil.OpenFile(Item.OutFolder);
			}
			if (FileUtil.ExistsFile(Item.ParFile)) {
				NntpApp.par.Par2RepairManager.Instance.Open(Item.ParFile, null);
			}
		}
	}
}
