/*
 * Starts the download for one Garnefen in two phases. Start hands it to a
 * DownloadWizardSelectLoader, whose ItemsChanged events leave the latest item list in _Items. When
 * the loader reports Finished, each of those items is turned into a DownloadTask. Cancel only sets
 * a flag that is checked in that step, where tasks already started are removed again and Finished
 * is not raised.
 */
using System.Collections.Generic;

using NntpApp.nntp;
using NntpApp.nntp.autodl;

namespace NntpApp.controls.tablelayer
{
	/// <summary>
	/// (also) Uses a DownloadWizardSelectLoader to load the File(s) of a Garnefen.
	/// </summary>
	public class DownloadGarneFen
	{
		/// <summary>
		/// Raised with this instance once every loaded item has been started without a cancel.
		/// </summary>
		public delegate void FinishedDelegate(DownloadGarneFen Item);

		private bool _Cancel;
		private Garnefen _Garnefen;
		private DownloadWizardSelectLoader _Loader;
		private List<DownloadWizardSelectLoader.DownloadItem> _Items;

		public DownloadGarneFen(Garnefen Garnefen)
		{
			this._Garnefen = Garnefen;
		}

		public string MessageID
		{
			get {
				return _Garnefen.MessageID;
			}
		}

		public FinishedDelegate Finished {get;set;}

		public void Start()
		{
			List<Garnefen> garneFens = new List<Garnefen>();
			garneFens.Add(_Garnefen);

			this._Loader = new DownloadWizardSelectLoader(garneFens, ArticleStatus.Instance);
			this._Loader.ItemsChanged += new DownloadWizardSelectLoader.ItemsChangedDlg(Loader_ItemsChanged);
			this._Loader.Finished += new DownloadWizardSelectLoader.FinishedDlg(Loader_Finished);
			this._Loader.Start();
		}

		/// <summary>
		/// The loader itself keeps running until it reports Finished; the flag takes effect only
		/// there.
		/// </summary>
		public void Cancel()
		{
			this._Cancel = true;
		}

		private void Loader_ItemsChanged(List<DownloadWizardSelectLoader.DownloadItem> Items)
		{
			_Items = Items;
		}

		private void Loader_Finished()
		{
			if (_Cancel) {
				return;
			}

			// Started tasks are collected so that a cancel arriving during the loop can remove the
			// ones already created.
			List<DownloadTask> downloadTasks = new List<DownloadTask>();
			if (_Items != null)
			{
				for (int i = 0; i < _Items.Count; i++)
				{
					if (_Cancel) { 
						break; 
					}
					DownloadTask downloadTask = _Items[i].StartDownload(null);
					downloadTasks.Add(downloadTask);
				}
			}
			if (this._Cancel)
			{
				for (int j = 0; j < downloadTasks.Count; j++)
				{
					AutoDownloadManager.Instance.RemoveTask(downloadTasks[j], true);
				}
			}
			if (!_Cancel && Finished != null) 
			{
				Finished(this);
			}
		}
	}
}
