using System.Collections.Generic;
using NntpApp.util;

namespace NntpApp.nntp
{
	/// <summary>
	/// Looks at the articles of a thread and tells what can be done with it (download one file or
	/// the list, show the images as slideshow, read the discussion) and what a double click does.
	/// </summary>
	public class ThreadAnalyser
	{
		public enum Action
		{
			None,
			Discussion,
			OpenFile,
			Download,
			Slideshow,
			Images,
			OpenLink
		}

		public Action SuggestedAction = Action.None;
		/// <summary>The single file of the thread, else null.</summary>
		public Article DownloadFile;
		public bool DownloadSingleEnabled;
		public bool DownloadListEnabled;
		public bool SlideshowEnabled;
		public bool DiscussionEnabled;

		public void Analyse(List<Article> articles)
		{
			SuggestedAction = Action.None;
			DownloadFile = null;
			DownloadSingleEnabled = DownloadListEnabled = SlideshowEnabled = DiscussionEnabled = false;
			if (articles == null || articles.Count == 0) return;

			List<Article> files = new List<Article>();
			int texts = 0, images = 0;
			foreach (Article a in articles)
			{
				if (NntpUtil.IsMaybeTextMessage(a))
				{
					texts++;
					continue;
				}
				if (!a.IsComplete()) continue;
				files.Add(a);
				if (NntpUtil.IsMaybeImageMessage(a)) images++;
			}

			DiscussionEnabled = texts > 0;
			DownloadListEnabled = files.Count > 0;
			SlideshowEnabled = images >= 2;
			if (files.Count == 1)
			{
				DownloadFile = files[0];
				DownloadSingleEnabled = true;
			}

			if (SlideshowEnabled) SuggestedAction = Action.Slideshow;
			else if (DownloadSingleEnabled) SuggestedAction = Action.OpenFile;
			else if (files.Count == 0 && DiscussionEnabled) SuggestedAction = Action.Discussion;
			else if (DownloadListEnabled) SuggestedAction = Action.Download;
		}
	}
}
