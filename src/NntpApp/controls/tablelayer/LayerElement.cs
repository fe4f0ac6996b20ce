/*
 * Base class for an overlay drawn at the right end of each table row. Subclasses map an item to a
 * State and a progress value; this class paints the matching button or bar, hit-tests it and turns
 * clicks into DownloadItem, ShowFiles or CancelDownload. Refresh compares each visible item's
 * state and progress with the last recorded values and asks the table to repaint only the rows
 * that changed or show the animated waiting bar. Paint records the state it drew, and Click acts
 * on that state. Sizes are measured once by EnsureCalculatedValues and kept in static fields.
 */
using NntpApp.tracking;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace NntpApp.controls.tablelayer
{
	[IgnoreInTrackingPath]
	public abstract class LayerElement<T> : Table<T>.LayerElement
	{
		/// <summary>
		/// Chooses what Paint draws for a row; Nothing draws nothing and cannot be clicked.
		/// </summary>
		protected enum State
		{
			Nothing,
			DownloadButton,
			WaitingBar,
			ProgressBar,
			ShowFilesButton
		}

		private static string PartMouseOverButton = "mouseoverbutton";
		private static string TrackingActionDownload = "download";
		private static string TrackingActionCancel = "cancel";
		private static string TrackingActionShowFiles = "showfiles";

		private static NntpApp.util.XResource resources = new NntpApp.util.XResource("File Search");
		private static string _TextDownload = LayerElement<T>.resources["layer_download"];
		private static string _TextShowFiles = LayerElement<T>.resources["layer_show_files"];
		/// <summary>
		/// Stays -1 until EnsureCalculatedValues has run; being static, it is shared by all layer
		/// elements with the same T.
		/// </summary>
		private static int _ButtonWidth = -1;
		private static int _TextWidthDownload = -1;
		private static int _TextWidthShowFiles = -1;
		private static float _MarginTop = -1;
		/// <summary>
		/// Gap between the button and the right edge of the row; it is also part of the background
		/// cleared under the button.
		/// </summary>
		private static int _MarginRight = 50;
		private static int _MarginLeft = 5;
		private static Image ButtonLeft = Images.TableLayerButtonLeft.Image;
		private static Image ButtonMiddle = Images.TableLayerButtonMiddle.Image;
		private static Image ButtonRight = Images.TableLayerButtonRight.Image;
		private static Image ButtonArrow = Images.TableLayerButtonArrow.Image;
		private static Image ProgressLeft = Images.TableLayerProgressLeft.Image;
		private static Image ProgressLeftRunning = Images.TableLayerProgressLeftRunning.Image;
		private static Image ProgressLeftWaiting = Images.TableLayerProgressLeftWaiting.Image;
		private static Image ProgressMiddle = Images.TableLayerProgressMiddle.Image;
		private static Image ProgressRight = Images.TableLayerProgressRight.Image;
		private static Image ProgressRunning = Images.TableLayerProgressRunning.Image;
		private static Image ProgressRunningEnd = Images.TableLayerProgressRunningEnd.Image;
		/// <summary>
		/// Frames of the waiting animation; Paint picks one per pixel column, cycling through all
		/// ten.
		/// </summary>
		private static readonly Image[] ProgressWaiting = new Image[]
		{
			Images.TableLayerProgressWaiting0, 
			Images.TableLayerProgressWaiting1, 
			Images.TableLayerProgressWaiting2, 
			Images.TableLayerProgressWaiting3, 
			Images.TableLayerProgressWaiting4, 
			Images.TableLayerProgressWaiting5, 
			Images.TableLayerProgressWaiting6, 
			Images.TableLayerProgressWaiting7, 
			Images.TableLayerProgressWaiting8, 
			Images.TableLayerProgressWaiting9
		};

		private static bool _IsWidthLoaded;
		private static Color _TextColor = System.Drawing.Color.White;

		private bool _IsRefreshing;
		/// <summary>
		/// Milliseconds passed to the last Refresh; Paint uses it to pick the phase of the
		/// waiting-bar animation.
		/// </summary>
		private long time;

		/// <summary>
		/// Last state and progress recorded per item; Refresh compares against these to decide
		/// which rows need repainting.
		/// </summary>
		protected readonly Dictionary<T, State> States = new Dictionary<T, State>();
		protected readonly Dictionary<T, int> Progresses = new Dictionary<T, int>();

		protected LayerElement()
		{
			// The table raises Clicked; Click maps it to an action through the recorded state.
			this.Clicked += new Table<T>.ClickItemHandler(Click);
		}

		protected abstract State GetState(T Item);
		protected abstract int GetProgress(T Item);

		public override void Refresh(long time)
		{
			// The flag makes overlapping Refresh calls return at once; the row loop itself runs
			// outside the lock.
			lock (this)
			{
				if (this._IsRefreshing)
				{
					return;
				}
				this._IsRefreshing = true;
				this.time = time;
			}
			for (int i = this.Table.FirstVisibleItemIndex; i < this.Table.LastVisibleItemIndex; i++)
			{
				T item = this.Table.Items[i];
				State state = this.GetState(item);
				// An item seen for the first time records its current state, so it is repainted
				// only if that state is WaitingBar.
				State oldState = this.States.ContainsKey(item) ? this.States[item] : (this.States[item] = state);
				int oldProgress = 0;
				int progress = 0;
				if (state == State.ProgressBar)
				{
					progress = this.GetProgress(item);
					// Same pattern for progress: the first reading is stored so it counts as
					// unchanged, and later readings are compared with the stored one and then
					// replace it.
					oldProgress = (this.Progresses.ContainsKey(item) ? this.Progresses[item] : (this.Progresses[item] = progress));
					this.Progresses[item] = progress;
				}
				// Waiting bars repaint on every tick because their animation depends on time, not
				// on state.
				if (state == State.WaitingBar || state != oldState || (state == State.ProgressBar && oldProgress != progress))
				{
					this.Table.RefreshLayerElement(i, this);
				}
			}
			lock (this)
			{
				this._IsRefreshing = false;
			}
		}

		public override void GetPaintArea(int Width, out int NewLeft, out int NewRight)
		{
			NewLeft = this.GetLeft(Width);
			// Spans the button and the margin to its right; with a 105 pixel button, NewRight is
			// NewLeft + 105 + 5 + 50 - 1.
			NewRight = NewLeft + LayerElement<T>._ButtonWidth + LayerElement<T>._MarginLeft + LayerElement<T>._MarginRight - 1;
		}

		public override void Paint(Table<T>.PaintContext Ctx)
		{
			this.EnsureCalculatedValues(Ctx.g);
			State state = this.GetState(Ctx.obj);
			// Stored so that a later click acts on the state the user saw, and so that Refresh
			// compares against it.
			this.States[Ctx.obj] = state;
			if (state == State.Nothing)
			{
				return;
			}
			int left = this.GetLeft(Ctx.width);
			float top = (float)Ctx.y + Ctx.textPad;
			using (Brush backgroundBrush = new SolidBrush(Ctx.backgroundColor))
			{
				// Clears the button and margin area with the row background before drawing over
				// the row's own content.
				Ctx.g.FillRectangle(backgroundBrush, (float)left - (float)LayerElement<T>._MarginLeft, (float)Ctx.y, (float)(LayerElement<T>._ButtonWidth + LayerElement<T>._MarginLeft + LayerElement<T>._MarginRight), (float)Ctx.height);
			}
			switch (state)
			{
				case State.DownloadButton:
				{
					this.DrawButtonBase(Ctx, left);
					// Centres the label: with a 105 pixel button and 85 pixel text, left moves 10
					// pixels; the arrow is drawn 3 pixels before that point and the text 3 pixels
					// after it.
					left += (LayerElement<T>._ButtonWidth - LayerElement<T>._TextWidthDownload) / 2;
					Ctx.g.DrawImage(LayerElement<T>.ButtonArrow, (float)(left - 3), (float)Ctx.y + LayerElement<T>._MarginTop + 3f);
					using (Brush textBrush = new SolidBrush(LayerElement<T>._TextColor))
					{
						Ctx.g.DrawString(LayerElement<T>._TextDownload, this.Table.LayerFont, textBrush, (float)(left + 3), top);
						return;
					}
				}
				case State.WaitingBar:
				{
					int left2 = left + LayerElement<T>.ProgressLeft.Width - 2;
					int right = left + LayerElement<T>._ButtonWidth - LayerElement<T>.ProgressRight.Width + 2;
					// A phase from 0 to 9 that advances every 200 ms and wraps every 2 seconds; at
					// time 12345 it is 345 / 200 = 1.
					int offset = (int)(this.time % 2000L / 200L);
					for (int x = left2; x < right; x++)
					{
						// One column per pixel, picking images cyclically; the index wraps so it
						// stays non-negative for any x.
						Ctx.g.DrawImage(LayerElement<T>.ProgressWaiting[((x - offset) % 10 + 10) % 10], (float)x, (float)Ctx.y + LayerElement<T>._MarginTop);
					}
					// The end caps are drawn after the strip so they cover its first and last
					// pixels.
					Ctx.g.DrawImage(LayerElement<T>.ProgressLeftWaiting, (float)left, (float)Ctx.y + LayerElement<T>._MarginTop);
					Ctx.g.DrawImage(LayerElement<T>.ProgressRight, (float)(left + LayerElement<T>._ButtonWidth - LayerElement<T>.ProgressRight.Width), (float)Ctx.y + LayerElement<T>._MarginTop);
					return;
				}
				case State.ProgressBar:
				{
					// Progress comes from the value stored by Refresh, not from GetProgress, and
					// is capped at 100.
					int progress = Math.Min(this.Progresses.ContainsKey(Ctx.obj) ? this.Progresses[Ctx.obj] : 0, 100);
					Ctx.g.DrawImage((progress > 0) ? LayerElement<T>.ProgressLeftRunning : LayerElement<T>.ProgressLeft, (float)left, (float)Ctx.y + LayerElement<T>._MarginTop);
					// The filled width scales the inner width between the caps; with a 105 pixel
					// button, 5 pixel caps and 40 percent, that is 95 * 40 / 100 = 38 pixels.
					int progressWidth = (LayerElement<T>._ButtonWidth - LayerElement<T>.ProgressLeft.Width - LayerElement<T>.ProgressRight.Width) * progress / 100;
					int runningLeft = left + LayerElement<T>.ProgressLeft.Width;
					int runningRight = runningLeft + progressWidth;
					this.RepeatImage(Ctx.g, LayerElement<T>.ProgressRunning, (float)runningLeft, (float)Ctx.y + LayerElement<T>._MarginTop, runningRight - runningLeft);
					// The running end image is drawn only once something is filled, and the
					// unfilled middle then starts 2 pixels further right.
					if (progress > 0)
					{
						Ctx.g.DrawImage(LayerElement<T>.ProgressRunningEnd, (float)runningRight, (float)Ctx.y + LayerElement<T>._MarginTop);
						runningRight += 2;
					}
					int middleLeft = runningRight;
					// Reaches 2 pixels under the right cap, which is drawn last over it.
					int middleRight = left + LayerElement<T>._ButtonWidth - LayerElement<T>.ProgressRight.Width + 2;
					this.RepeatImage(Ctx.g, LayerElement<T>.ProgressMiddle, (float)middleLeft, (float)Ctx.y + LayerElement<T>._MarginTop, middleRight - middleLeft);
					Ctx.g.DrawImage(LayerElement<T>.ProgressRight, (float)(left + LayerElement<T>._ButtonWidth - LayerElement<T>.ProgressRight.Width), (float)Ctx.y + LayerElement<T>._MarginTop);
					return;
				}
				case State.ShowFilesButton:
				{
					this.DrawButtonBase(Ctx, left);
					left += (LayerElement<T>._ButtonWidth - LayerElement<T>._TextWidthShowFiles) / 2;
					using (Brush textBrush = new SolidBrush(LayerElement<T>._TextColor))
					{
						Ctx.g.DrawString(LayerElement<T>._TextShowFiles, this.Table.LayerFont, textBrush, (float)left, top);
					}
					return;
				}
				default:
				{
					return;
				}
			}
		}

		public override bool IsSomethingAt(Table<T>.PaintContext Ctx, int X, int Y)
		{
			this.EnsureCalculatedValues(Ctx.g);
			int left = this.GetLeft(Ctx.width);
			// Only the button box counts; Y is tested against the top margin without row offset,
			// so Y is assumed row-relative.
			if (X < left || X > left + LayerElement<T>._ButtonWidth || Y < LayerElement<T>._MarginTop || (float)Y > LayerElement<T>._MarginTop + (float)LayerElement<T>.ButtonMiddle.Height)
			{
				return false;
			}
			switch (this.GetState(Ctx.obj))
			{
				case State.Nothing:
				{
					return false;
				}
				case State.DownloadButton:
				case State.ShowFilesButton:
				{
					return true;
				}
				case State.WaitingBar:
				case State.ProgressBar:
				{
					// On a bar, only the area of the right end cap reacts, and Click turns a click
					// there into a cancel.
					return X > left + LayerElement<T>._ButtonWidth - LayerElement<T>.ProgressRight.Width;
				}
				default:
				{
					return false;
				}
			}
		}

        private void Click(T Item, int Index, string Column)
        {
			// Uses the state recorded by the last Paint so the action matches what was drawn; an
			// item never painted falls back to GetState.
			State state = this.States.ContainsKey(Item) ? this.States[Item] : this.GetState(Item);
			string trackingAction = String.Empty;
			switch (state)
			{
				case State.DownloadButton:
				{
					trackingAction = LayerElement<T>.TrackingActionDownload;
					this.DownloadItem(Item);
					break;
				}
				case State.ShowFilesButton:
				{
					trackingAction = LayerElement<T>.TrackingActionShowFiles;
					this.ShowFiles(Item);
					break;
				}
				case State.WaitingBar:
				case State.ProgressBar:
				{
					trackingAction = LayerElement<T>.TrackingActionCancel;
					this.CancelDownload(Item);
					break;
				}
			}
        }

		/// <summary>
		/// Empty by default; subclasses override only the actions that their states can lead to.
		/// </summary>
		protected virtual void DownloadItem(T Item)
		{
		}

		protected virtual void ShowFiles(T Item)
		{
		}

		protected virtual void CancelDownload(T Item)
		{
		}

		protected void EnsureCalculatedValues(Graphics Graphics)
		{
			if (_IsWidthLoaded)
			{
				return;
			}

			SizeF sizeF = Graphics.MeasureString(LayerElement<T>._TextDownload, this.Table.LayerFont);
			Size size = sizeF.ToSize();
			LayerElement<T>._TextWidthDownload = size.Width;
			LayerElement<T>._TextWidthShowFiles = Graphics.MeasureString(LayerElement<T>._TextShowFiles, this.Table.LayerFont).ToSize().Width;
			// The button is the wider label plus 20 pixels, and at least 100: labels of 60 and 85
			// give 105, labels of 50 and 70 give 100.
			LayerElement<T>._ButtonWidth = Math.Max(LayerElement<T>._TextWidthDownload, LayerElement<T>._TextWidthShowFiles);
			LayerElement<T>._ButtonWidth = Math.Max(100, LayerElement<T>._ButtonWidth + 20);
			// Integer division happens before the cast: an item height of 22 and a button height
			// of 17 give a top margin of 2.
			LayerElement<T>._MarginTop = (float)((this.Table.ItemHeight - LayerElement<T>.ButtonMiddle.Height) / 2);
			// Measured with the first Graphics, font and item height seen; later tables with the
			// same T reuse these values.
			LayerElement<T>._IsWidthLoaded = true;
		}

		private void RepeatImage(Graphics Graphics, Image Image, float X, float Y, int Width)
		{
			int imageWidth = Image.Width;
			int imageHeight = Image.Height;
			for (float left = X; left < X + (float)Width; left += (float)imageWidth)
			{
				// Tiles the image from left to right; the last tile is drawn into the remaining
				// width, which scales it because DrawImage is given a size. A width of 0 or less
				// draws nothing.
				Graphics.DrawImage(Image, left, Y, Math.Min((float)imageWidth, X + (float)Width - left), (float)imageHeight);
			}
		}

		private void DrawButtonBase(Table<T>.PaintContext ctx, int Left)
		{
			ctx.g.DrawImage(LayerElement<T>.ButtonLeft, (float)Left, (float)ctx.y + LayerElement<T>._MarginTop);
			// Middle tiles fill the width between the two end images.
			this.RepeatImage(ctx.g, LayerElement<T>.ButtonMiddle, (float)(Left + LayerElement<T>.ButtonLeft.Width), (float)ctx.y + LayerElement<T>._MarginTop, LayerElement<T>._ButtonWidth - LayerElement<T>.ButtonLeft.Width - LayerElement<T>.ButtonRight.Width);
			ctx.g.DrawImage(LayerElement<T>.ButtonRight, (float)(Left + LayerElement<T>._ButtonWidth - LayerElement<T>.ButtonRight.Width), (float)ctx.y + LayerElement<T>._MarginTop);
		}

		private int GetLeft(int AvailableWidth)
		{
			// Right-aligns the button: a 600 pixel row with a 105 pixel button gives 600 - 105 -
			// 50 = 445.
			return AvailableWidth - LayerElement<T>._ButtonWidth - LayerElement<T>._MarginRight;
		}

		public override void GetTrackableItems(TrackingItems trackables, List<object> children)
		{
			// Registers one trackable entry for each action name used in Click.
			trackables.Add(new TrackingItem(this, (object)LayerElement<T>.TrackingActionDownload));
			trackables.Add(new TrackingItem(this, (object)LayerElement<T>.TrackingActionCancel));
			trackables.Add(new TrackingItem(this, (object)LayerElement<T>.TrackingActionShowFiles));
		}
		
		public override TrackingItemDesc GetDescription(TrackingItem item)
		{ 
			// An entry with an action name is described as that action on the mouse-over button;
			// the element itself is a plain mouse-over.
			if (item.Sub != null)
			{
				return new TrackingItemDesc((string)item.Sub, null, "mouseoverbutton");
			}
			return new TrackingItemDesc("mouseover", null, null); 
		}
	}
}
