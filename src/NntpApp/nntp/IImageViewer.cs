using System;

namespace NntpApp.nntp
{
	/// <summary>
	/// The image viewer window as the commands use it: they fill its list, open a picture and show
	/// the window (PlatformSpecific.GetImageViewer makes one).
	/// </summary>
	public interface IImageViewer
	{
		ImageViewerList ImageList { get; }
		bool IsDisposed { get; }
		string Text { get; set; }

		void Show();
		void BringToFront();
		void UnMinimizeWindow();
		void OpenImage(string path, string title);
		void UpdatePreviousNextEnabled();
		void StartSlideshow();
	}
}
