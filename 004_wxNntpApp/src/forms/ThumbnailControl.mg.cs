/*
 * Paints the thumbnail grid of NntpApp.forms.ThumbnailControl itself and caches decoded bitmaps.
 * The cache is keyed first by control and then by ThumbElem. BeforeCreateControl turns on
 * self-painting and hooks Disposed and ImagesCleared to drop that control's cache. Paint clears
 * the DC and walks every thumbnail, skipping any that lie outside the visible vertical band. For
 * each remaining one it draws the highlight, the bitmap (or a gradient placeholder), the status
 * icon, the shortened file name and, optionally, the size info. A failure on one thumbnail is
 * logged and the loop moves on.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using NntpApp.forms;
using wx;

namespace wxNntpApp.forms {
	/// <summary>
	/// Customization layout for form NntpApp.forms.ThumbnailControl
	/// </summary>
	[CustomizationAttribute(typeof(NntpApp.forms.ThumbnailControl))]
	public class ThumbnailControl : IPaint, IBeforeCreateControl {
		/// <summary>
		/// The outer key is the control instance, and the inner map holds one decoded Bitmap per
		/// ThumbElem, so caches for several controls can coexist.
		/// </summary>
		Dictionary<NntpApp.forms.ThumbnailControl, Dictionary<NntpApp.forms.ThumbElem, Bitmap>>
			ThumbnailControls = new Dictionary<NntpApp.forms.ThumbnailControl, Dictionary<NntpApp.forms.ThumbElem, Bitmap>>();

		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public ThumbnailControl() {
		}
		#endregion
		#region Before Create Control
		/// <summary>
		/// Non-standard widgets and properties that have to be created before the control is created
		/// </summary>
		public void BeforeCreateControl(Control Control) {
			Control.RequiresSelfPainting();
			Control.Disposed += HandleControlDisposed;
			NntpApp.forms.ThumbnailControl TnControl = Control as NntpApp.forms.ThumbnailControl;
			// ImagesCleared reuses the disposal handler, so clearing images also drops the cached
			// bitmaps; the next Paint decodes them again.
			TnControl.ImagesCleared += HandleControlDisposed;
		}

		void HandleControlDisposed(object sender, EventArgs e) {
			NntpApp.nntp.AppLog.Trace ("image", "ThumbnailControl disposed");
			NntpApp.forms.ThumbnailControl control = sender as NntpApp.forms.ThumbnailControl;
			// The key check lets the handler run twice for one control (clear, then dispose)
			// without effect the second time.
			if (this.ThumbnailControls.ContainsKey (control)) {
				ThumbnailControls.Remove (control);
			}
		}
		#endregion
		#region Paint
		/// <summary>
		/// Called when the control is painted, using the control's specialized PaintDC to perform the painting
		/// </summary>
		public void Paint(Control Control, DC paintDC) {
			paintDC.Clear();
			NntpApp.forms.ThumbnailControl control = (NntpApp.forms.ThumbnailControl)Control;
			try {
				control.RemoveTooltip ();
				// The scroll offset is added to layout coordinates. For example, element Top 500
				// with oy -400 is drawn at y 100.
				int ox = control.AutoScrollPosition.X;
				int oy = control.AutoScrollPosition.Y;
				int top = 0;
				int bottom = control.Height;
				List<NntpApp.nntp.thumbnail.Thumbnail> rangeSelection = control.GetRangeSelection ();
				foreach (NntpApp.nntp.thumbnail.Thumbnail thumb in control.Thumbnails) {
					try {
						NntpApp.forms.ThumbElem elem = control.GetElem (thumb);
						// The bitmap is fetched before the visibility test, so off-screen
						// thumbnails are decoded and cached as well.
						Bitmap bitmap = GetImage (control, thumb, elem);
						// With Height 300 and oy -400, an element whose Top is 750 (350 > 300) or
						// whose Bottom is 350 (-50 < 0) is skipped.
						if (elem.Area.Bottom + oy < top ||
							elem.Area.Top + oy > bottom) {
							continue;
						}
						int posX = elem.Area.Left + ox;
						int posY = elem.Area.Top + oy;
						bool selected =
							control.SelectedThumbnails.Contains (thumb);
						bool isSelectedInRange = rangeSelection != null &&
							rangeSelection.Contains (thumb);
						// A thumbnail inside the pending range takes RangeSelect as its selected
						// state, overriding its membership in SelectedThumbnails.
						if (isSelectedInRange) {
							selected = control.RangeSelect;
						}
						if (selected) {
							// The outer area is filled in two bands with the same gradient: the
							// top band is the height minus 40 and the bottom strip is 40 pixels.
							// For example, an OuterArea height of 150 gives bands of 110 and 40.
							int height = 40;
							Colour c = Colour.FindOrCreateColour(
								NntpApp.forms.ThumbnailControl.ColorSelected);
							Colour c2 = Colour.FindOrCreateColour(
								NntpApp.forms.ThumbnailControl.ColorSelected2);
							paintDC.GradientFillLinear(elem.OuterArea.Left+ox,
								elem.OuterArea.Top+oy,
								elem.OuterArea.Width, elem.OuterArea.Height-height,
								c, c2, Direction.SOUTH);
							paintDC.GradientFillLinear (elem.OuterArea.Left+ox,
								elem.OuterArea.Top + oy + elem.OuterArea.Height-height,
								elem.OuterArea.Width, height, c, c2, Direction.SOUTH);
						}
						else if (isSelectedInRange) {
							// A thumbnail that is in the range but not selected gets a dark red
							// outline one pixel outside the image. The frame thumbnail gets a dark
							// blue one.
							paintDC.Pen = PenList.ThePenList.FindOrCreatePen (
								Colour.FindOrCreateColour(System.Drawing.Color.DarkRed));
							paintDC.DrawRectangle (posX - 1,
								posY - 1,
								thumb.DisplayWidth+1,
								thumb.DisplayHeight+1);
						}
						else if (control.FrameThumbnail == thumb) {
							paintDC.Pen = PenList.ThePenList.FindOrCreatePen (
								Colour.FindOrCreateColour (System.Drawing.Color.DarkBlue));
							paintDC.DrawRectangle (posX - 1,
								posY - 1,
								thumb.DisplayWidth + 1,
								thumb.DisplayHeight + 1);
						}
						// GetImage returns null when the thumbnail has no content yet; a gradient
						// placeholder fills the image area instead.
						if (bitmap != null) {
							paintDC.DrawBitmap (bitmap, posX, posY);
						}
						else {
							//Fill thumbnail frame with smooth color
							paintDC.GradientFillLinear (posX,
								posY,
								thumb.DisplayWidth,
								thumb.DisplayHeight,
								Colour.FindOrCreateColour(
									NntpApp.forms.ThumbnailControl.ColorFrame),
								Colour.FindOrCreateColour(
									NntpApp.forms.ThumbnailControl.ColorFrame2),
								Direction.SOUTH);
						}
						// Text starts 3 pixels below the image. The status icon is centered in a
						// 16x16 cell, so a 12x10 icon is offset by 2 and 3.
						posY += thumb.DisplayHeight + 3;
						System.Drawing.Image statusImage = control.GetStatusImage (thumb);
						int sposX = posX + (16 - statusImage.Width) / 2;
						int sposY = posY + (16 - statusImage.Height) / 2;
						paintDC.DrawBitmap (
							System.Windows.Forms.ImageHelper.ConvertToBitmap (statusImage), sposX, sposY);
						posX += 16;
						string name = NntpApp.util.FileNameUtil.GetFilenameWithoutExtension (thumb.FileName);
						// Reserves 18 pixels for the icon column. For example, an Area width of
						// 120 leaves 102 for the name.
						int availWidth = elem.Area.Width - 18;
						name = System.Windows.Forms.PaintHelper.ShortenText (paintDC, availWidth, name, "..", true);
						paintDC.DrawText (name, posX, posY);
						if (control.ShowSizeInfo) {
							int posSizeX = posX;
							string sizeInfo =
								thumb.OrigWidth + "x" + thumb.OrigHeight + ", " + thumb.FileSize / 1024 + "k";
							int sizeWidth = paintDC.GetTextExtend (sizeInfo).Width;
							// Text that is too wide gets 16 more pixels by starting back under the
							// status icon column.
							if (sizeWidth > availWidth) {
								sizeInfo = System.Windows.Forms.PaintHelper.ShortenText (
									paintDC, availWidth + 16, sizeInfo, "..", true);
								posSizeX = posX - 16;
							}
							// The size line is drawn one font height below the name.
							paintDC.DrawText (sizeInfo, posSizeX, posY + paintDC.Font.PixelSize.Height);
						}
					}
					catch (Exception ex) {
						// Logging here keeps one bad thumbnail from stopping the rest of the grid.
						NntpApp.nntp.AppLog.Log (ex);
					}
				}
			}
			catch (Exception ex) {
				// Catches failures outside the per-thumbnail loop, such as in RemoveTooltip or
				// GetRangeSelection.
				NntpApp.nntp.AppLog.Log (ex);
			}
		}

		/// <summary>
		/// Creates the per-control map on first use and returns a cached bitmap per element when
		/// there is one. When Content is null it returns null without caching, so a later paint
		/// tries again. Otherwise it decodes the content with BitmapType.ANY, converts it to a
		/// Bitmap, releases the temporary Image and stores the result.
		/// </summary>
		private Bitmap GetImage(NntpApp.forms.ThumbnailControl control, NntpApp.nntp.thumbnail.Thumbnail thumb, NntpApp.forms.ThumbElem elem) {
			//Get bitmap for this particular control or create a new if it is not available for this dialog
			if (!this.ThumbnailControls.ContainsKey (control)) {
				ThumbnailControls.Add (control, new Dictionary<NntpApp.forms.ThumbElem, Bitmap> ());
			}
			Dictionary<NntpApp.forms.ThumbElem, Bitmap> dictionaryImages = ThumbnailControls [control];
			if (dictionaryImages.ContainsKey (elem)) {
				return dictionaryImages [elem];
			}
			if (thumb.Content == null) {
				return null;
			}
			Image image = new Image (thumb.Content, BitmapType.ANY);
			Bitmap bitmap = new Bitmap (image);
			image.Destroy();
			(image as wx.Object).Dispose();
			dictionaryImages [elem] = bitmap;
			NntpApp.nntp.AppLog.Trace ("image", "Thumbnailcontrol.GetImage: number of bitmaps: " + dictionaryImages.Count);
			return bitmap;
		}
		#endregion
	}
}
