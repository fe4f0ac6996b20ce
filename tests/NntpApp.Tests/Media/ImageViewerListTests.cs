/*
 * Fills a folder with two name series of pictures (img and pic) plus a text file, then gives the
 * list all five paths. Every OnOpen call is recorded as "name index/total" while the test walks
 * the list by series and by single steps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NntpApp.nntp;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// The image viewer's list steps through the pictures, one by one and by series.
	/// </summary>
	public class ImageViewerListTests : IDisposable
	{
		private readonly string folder = Path.Combine(Path.GetTempPath(), "media-" + Guid.NewGuid().ToString("N"));

		public ImageViewerListTests()
		{
			Directory.CreateDirectory(folder);
		}

		public void Dispose()
		{
			try { Directory.Delete(folder, true); } catch (IOException) { }
		}

		[Fact]
		public void ImageListStepsThroughPicturesAndSeries()
		{
			List<string> files = new List<string>();
			foreach (string name in new[] { "img01.jpg", "img02.jpg", "notes.txt", "pic01.jpg", "pic02.jpg" })
			{
				files.Add(Path.Combine(folder, name));
				File.WriteAllBytes(files[files.Count - 1], new byte[] { 1 });
			}
			ImageViewerList list = new ImageViewerList();
			List<string> opened = new List<string>();
			list.OnOpen += delegate(string path, int idxCurrent, int idxTotal)
			{
				opened.Add(Path.GetFileName(path) + " " + idxCurrent + "/" + idxTotal);
			};

			// notes.txt is passed in, but the expected totals are 4, so the list keeps only the
			// pictures.
			list.AddFiles(files);
			list.SetSelectedFile(files[0]);
			Assert.False(list.IsPrevious());
			list.NavigateNextSeries();
			list.NavigateNext();
			Assert.False(list.IsNext());
			list.NavigatePreviousSeries();

			// SetSelectedFile adds no entry here. The three entries come from next series (pic01,
			// 3/4), next (pic02, 4/4) and previous series, which goes back to the start of the img
			// series (img01, 1/4).
			Assert.Equal(new[] { "pic01.jpg 3/4", "pic02.jpg 4/4", "img01.jpg 1/4" }, opened);
		}
	}
}
