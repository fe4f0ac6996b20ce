namespace NntpApp.util {

using System;
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using NntpApp.nntp;
using NntpApp.controls;

public static class GraphicsUtil {

      /// <summary>
      /// The placeholder must implement ICloneControlProperties. Otherwise the `as` cast yields
      /// null and the CloneProperties call throws.
      /// </summary>
      public static Control ReplacePlaceholderControl(Control owner, Control ph, Control real) {
            (ph as ICloneControlProperties).CloneProperties(real);
            owner.Controls.Remove(ph);
            owner.Controls.Add(real);
            ph = null; // help gc
            return real;
      }

      public static void FindFields(ICollection<FieldInfo> fields, Type t) {
      	BindingFlags flags = BindingFlags.Instance|BindingFlags.Public|BindingFlags.NonPublic;

		FieldInfo [] list = t.GetFields(flags);
		foreach (FieldInfo fi in list) {
			// Only fields declared on this exact type are added, so each base class in the
			// recursion contributes its own fields once.
			if (fi.DeclaringType == t)
				fields.Add(fi);
		}

		Type tBase = t.BaseType;
		// The recursion stops at Control and Form, so framework fields are never candidates for
		// replacement.
		if (tBase != null && tBase != typeof(Control) && tBase != typeof(Form)) {
			FindFields(fields, tBase);
		}
      }

      private static void FindEvents(ICollection<FieldInfo> events, Type t) {
      	BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
      	EventInfo[] evts = t.GetEvents(flags);
      	foreach(EventInfo eventInfo in evts) {
      		// This looks for a field with the same name as the event; the result may be null if no
      		// such field exists, and it is added anyway.
      		FieldInfo fi = eventInfo.DeclaringType.GetField(eventInfo.Name, BindingFlags.Instance|BindingFlags.Public|BindingFlags.NonPublic);
      		events.Add(fi);
      	}

      	Type tBase = t.BaseType;
		if (tBase != null) {
			FindEvents(events, tBase);
		}
      }
      
      
      // find all fields in the owner object whose declared type is targetType;
      // instantiate an object to replace the current field value of type newType.
      // should only be used with "simple" winforms controls (e.g. Button, TextBox)
      //
      // this function:
      // 	1.  creates the replacement control, sets its "parent"
      // 	2.  copies the properties of the original control (EVL, text, size etc.)
      //    3.  removes the original control from its parent
      //    4.  sets the field value in the owner control to the replacement control
      public static void ReplaceControlsInObject(Control owner, Type targetType, Type newType) {
           AppLog.Trace("polycontrols", "ReplaceControlsInObject owner= " + owner.GetType().Name);
           
      	Type t = owner.GetType();
      	List<FieldInfo> fields = new List<FieldInfo>();
      	FindFields(fields, t);
      	
      	foreach(FieldInfo f in fields) {
      		// Only an exact type match counts; fields typed as a subclass of targetType are left
      		// alone.
      		if (f.FieldType.Equals(targetType)) {
      			// Layout is suspended for each replaced field and resumed below, so every suspend
      			// has a matching resume, even when the parent is missing.
      			owner.SuspendLayout();
      			
      			AppLog.Trace("polycontrols", "found field " + f.Name + " (" + f.FieldType.Name + ")");
      			Control oldControl = (Control) f.GetValue(owner);
      			if (oldControl == null) {
                        AppLog.Log("ReplaceControlsInObject: found field " + f.Name + " which is NULL");
                        // Layout is resumed before this continue so the SuspendLayout above is matched.
                        owner.ResumeLayout(true);
                        continue;
                    }
      			Control newControl = (Control) Activator.CreateInstance(newType);
      			
#if WXWIDGETS
      			if (oldControl.WxWidgetsControl != null) {
      				AppLog.Trace("polycontrols", "ERROR! WxWidgetsControl");
      			}
#endif

      			(oldControl as ICloneControlProperties).CloneProperties(newControl);
      			Control parent = FindImmediateParent(owner, oldControl);
      			if (parent == null) {
                              AppLog.Log("ReplaceControlsInObject: could not find owner of control " + oldControl.Name);
                        } else {
      			// The new control is added before the old one is removed, so the parent never
      			// loses a child at that position during the swap.
      			parent.Controls.Add(newControl);
                        if (owner is Form && newControl is IButtonControl) {
                              Form ownerForm = owner as Form; // why didn't we just pass the desired Form directly then?  because we didn't have  good reason to only ever work with forms, even though that's what we do.
                              // The form's AcceptButton and CancelButton still point at the old
                              // control until they are moved here.
                              if (oldControl == ownerForm.AcceptButton) {
                                    ownerForm.AcceptButton = newControl as IButtonControl;
                              } 
                              if (oldControl == ownerForm.CancelButton) {
                                    ownerForm.CancelButton = newControl as IButtonControl;
                              }
                        } 

                        parent.Controls.Remove(oldControl);
                        }
                        owner.ResumeLayout(true);
      			// The field is set even when no parent was found, leaving the new control
      			// unattached.
      			f.SetValue(owner, newControl);
      		}
      	}
      }
      
      // search the specified parent's children for the immediate owner of
      // this control -- for the purposes of removing the control from its owner
      public static Control FindImmediateParent(Control parent, Control target) {
      	// Depth-first search; returns null when target is not anywhere below parent.
      	if (parent.Controls.Contains(target)) return parent;
      	foreach(Control child in parent.Controls) {
      		Control controlParent = FindImmediateParent(child, target);
      		if (controlParent != null) return controlParent;
      	}
      	return null;
      }

      public static Control ReplaceSimpleControls(Control owner, Control ph, Control real) {
            CopyControlProperties(ph, real);
            owner.Controls.Remove(ph);
            owner.Controls.Add(real);
            return real;
      }
      
      public static Color GetBlackOrWhiteContrast(Color c) {
      	// get the gray value, if it's dark,
		// use white instead of black
		return (ToGrayColor(c).R < 193) ? Color.White : Color.Black;
      }

      public static Color ToGrayColor(Color c) {
		// Luminance weights summing to 254. Dividing by 255 keeps the result within 0..254; for
		// example, pure red gives 76.
		int gray = ((int) c.R * 76 + (int) c.G * 149 + (int) c.B * 29) / 255;
		return Color.FromArgb(gray, gray, gray);
      }

      // assign the visual properties of one control to another
      // note: we can only deal with the publically-settable props
      public static void CopyControlProperties(Control src, Control dst) {
      	dst.BackColor = src.BackColor;
		dst.Font = src.Font;
		dst.TabIndex = src.TabIndex;
		dst.Name = src.Name;
		dst.TabStop = src.TabStop;
		dst.Enabled = src.Enabled;
		dst.Text = src.Text;
		dst.Anchor = src.Anchor;
		dst.Cursor = src.Cursor;
		dst.MinimumSize = src.MinimumSize;
		dst.MaximumSize = src.MaximumSize;
      	// Size and Location come last so MinimumSize and MaximumSize are already in place.
      	dst.Size = src.Size;
      	dst.Location = src.Location;
      	// skip: Top, Dock/Left/Width/Height
      	// skip: Margin??
      	// skip: Padding -- read-only on
      	
      	
      	// deal with private "Events" instance property
      	Type t = src.GetType();

      	// copy event handlers
            PropertyInfo pi = t.GetProperty("Events", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
            EventHandlerList src_handlers = (EventHandlerList) pi.GetValue(src, null);
            EventHandlerList dst_handlers = (EventHandlerList) pi.GetValue(dst, null);
            dst_handlers.AddHandlers(src_handlers);
      }
     

	public static string ShortenText(Graphics g, Font font, int width, string text, string addShort, bool atEnd) {
		// Zero or negative width yields an empty string; an empty string is also returned if even
		// the bare suffix does not fit.
		if (width <= 0) return String.Empty;
		
		for(int iter=text.Length; iter >= 0; iter--) {
			string str;
			if (atEnd)
				str = iter != text.Length ? (text.Substring(0, iter) + addShort) : text;
			else
				str = iter != text.Length ? (addShort + text.Substring(text.Length - iter, iter)) : text;
			
			// The extra 2000 in the layout width keeps MeasureString from wrapping, so the
			// measured width is the full single-line width.
			SizeF size = g.MeasureString(str, font, width + 2000, StringFormat.GenericTypographic);
			if (size.Width <= width) return str;
			
			// Jumps to an estimated length in proportion to the width. For example, 100 characters
			// measuring 400 into 200 pixels gives 50, which the loop's decrement then makes 49.
			int iter2 = (int) (iter * width / size.Width);
			if (iter2 < iter) iter = iter2;
		}
		
		return String.Empty;
	}
	
	public static int MeasureString(Graphics g, Font font, string text) {
		return (int) g.MeasureString(text, font, int.MaxValue, StringFormat.GenericDefault).Width;
	}
	
	
	// background for button highlights and other screen sections
	public static void Draw3DBar(Graphics graphics, Color color, int x1, int y1, int x2, int y2) {
		using(Brush brush = new SolidBrush(color)) {
			Draw3DBar(graphics, brush, x1, y1, x2, y2);
		}
	}
	
	public static void Draw3DBarVerticalGradient(Graphics graphics, Color colorA, Color colorB, int x1, int y1, int x2, int y2) {
		Rectangle rect = new Rectangle(x1, y1, x2 - x1, y2 - y1);
		using (Brush brush = new LinearGradientBrush(rect, colorA, colorB, LinearGradientMode.Vertical)) {
			Draw3DBar(graphics, brush, x1, y1, x2, y2);
		}
	}

	// inner bar, no border
	public static void DrawBarVerticalGradient(Graphics graphics, Color colorA, Color colorB, int x1, int y1, int x2, int y2) {
		// i don't know where exactly to carve up the rectangle to fit the gradient exactly,
		// so be extra safe and make the gradient bigger than the rect we're trying to cover
		Rectangle rect = new Rectangle(x1 - 1, y1 - 1, x2 - x1 + 1, y2 - y1 + 1);
		using (Brush brush = new LinearGradientBrush(rect, colorA, colorB, LinearGradientMode.Vertical)) {
			graphics.FillRectangle(brush, x1, y1, x2 - x1, y2 - y1);
		}
	}

	// inner bar, no border
	public static void DrawBarHorizontalGradient(Graphics graphics, Color colorA, Color colorB, int x1, int y1, int x2, int y2) {
		// i don't know where exactly to carve up the rectangle to fit the gradient exactly,
		// so be extra safe and make the gradient bigger than the rect we're trying to cover
		Rectangle rect = new Rectangle(x1 - 1, y1 - 1, x2 - x1 + 1, y2 - y1 + 1);
		using (Brush brush = new LinearGradientBrush(rect, colorA, colorB, LinearGradientMode.Horizontal)) {
			graphics.FillRectangle(brush, x1, y1, x2 - x1, y2 - y1);
		}
	}

	public static void Draw3DBarHorizontalGradient(Graphics graphics, Color colorA, Color colorB, int x1, int y1, int x2, int y2) {
		Rectangle rect = new Rectangle(x1, y1, x2 - x1, y2 - y1);
		using (Brush brush = new LinearGradientBrush(rect, colorA, colorB, LinearGradientMode.Horizontal)) {
			Draw3DBar(graphics, brush, x1, y1, x2, y2);
		}
	}

	// public for toolbar use
	public static void Draw3DBar(Graphics graphics, Brush brush, int x1, int y1, int x2, int y2) {
		// The fill is inset by one pixel at the top and left; the light and dark edge lines are
		// then drawn over the border.
		graphics.FillRectangle(brush, x1 + 1, y1 + 1, x2 - (x1 + 1), y2 - (y1 + 1));

		graphics.DrawLine(Pens.LightGray, x1, y1, x2, y1);
		graphics.DrawLine(Pens.LightGray, x1, y1, x1, y2);
		graphics.DrawLine(Pens.DarkGray, x1, y2, x2, y2);
		graphics.DrawLine(Pens.DarkGray, x2, y1, x2, y2);
	}

	public static void Draw3DFrame(Graphics graphics, int x1, int y1, int x2, int y2) {
		graphics.DrawLine(Pens.LightGray, x1, y1, x2, y1);
		graphics.DrawLine(Pens.LightGray, x1, y1, x1, y2);
		graphics.DrawLine(Pens.DarkGray, x1, y2, x2, y2);
		graphics.DrawLine(Pens.DarkGray, x2, y1, x2, y2);
	}

	public static void TileVertically(Graphics g, Image img, int x, int y, int width, int height) {
		if (img == null) return;
		int imgHeight = img.Height;
		// The last tile is clipped to the remaining height. A zero or negative height draws
		// nothing.
		while(height > 0) {
			int height2 = Math.Min(imgHeight, height);
			g.DrawImage(img, x, y, width, height2);
			y += height2;
			height -= height2;
		}
	}
	public static void TileHorizontally(Graphics g, Image img, int x, int y, int width, int height) {
		if (img == null) return;
		int imgWidth = img.Width;
		while(width > 0) {
			int width2 = Math.Min(imgWidth, width);
			g.DrawImage(img, x, y, width2, height);
			x += width2;
			width -= width2;
		}
	}

	public static void InitDefaultToolbar(XToolbar toolbar) {
                toolbar.MarginTop = 10;
                toolbar.MarginLeft = 10;
                toolbar.MarginBottom = 10;
                toolbar.ItemSpacing = 5;
      }

	static Map<Image, Image> imageToGrayscaleImage = new Map<Image, Image>();
	public static Image CreateGrayscaleImageCached(Image img) {
		lock(imageToGrayscaleImage) {
			// The map is assumed to return null for a missing key, which triggers creation.
			// Results are kept for the process lifetime, keyed by image identity.
			Image imgGS = imageToGrayscaleImage[img];
			if (imgGS == null) {
				// 10 keeps 10% of the original colour.
				imgGS = CreateGrayscaleImage(img, 10);
				imageToGrayscaleImage[img] = imgGS;
			}
			return imgGS;
		}
	}
	
	public static Image CreateGrayscaleImage(Image img, int percentColor) {
		int percentGS = 100 - percentColor;
		try {
			Bitmap bitmapIn = (Bitmap)img;
			int width = img.Width;
			int height = img.Height;
			Bitmap bitmapOut = new Bitmap(img.Width, img.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			for(int y=0; y < height; y++) {
				for(int x=0; x < width; x++) {
					Color c = bitmapIn.GetPixel(x, y);
					// Halved luminance plus 100 maps every pixel into 100..226, giving a light,
					// low-contrast gray. Alpha is kept.
					int gray = ((int) c.R * 76 + (int) c.G * 149 + (int) c.B * 29) / 512 + 100;
					if (percentColor > 0) {
						bitmapOut.SetPixel(x, y, Color.FromArgb(c.A, ((int) c.R * percentColor + gray * percentGS) / 100, ((int) c.G * percentColor + gray * percentGS) / 100, ((int) c.B * percentColor + gray * percentGS) / 100));
					} else {
						bitmapOut.SetPixel(x, y, Color.FromArgb(c.A, gray, gray, gray));
					}
				}
			}
			return bitmapOut;
		} catch {
			// Images that are not Bitmaps, or that fail during pixel access, come back as an
			// unconverted copy.
			return new Bitmap(img);
		}
	}

	
	
	// where imgBG is drawn as an opaque background image
	// and imgFG is drawn on top of it with unopaque pixels being inserted  into the result
	static Map<DualImage, Image> combinedImages = new Map<DualImage, Image>();
	private class DualImage {
		Image a, b;
		public DualImage(Image a, Image b) {
			this.a = a;
			this.b = b;
		}
		
		public override int GetHashCode() {
			// Hash and equality depend on both images, so the cache key is order-sensitive: (A,B)
			// and (B,A) are different entries.
			return a.GetHashCode() ^ b.GetHashCode();
		}
		public override bool Equals(object obj) {
			DualImage di = (DualImage) obj;
			return a.Equals(di.a) && b.Equals(di.b);
		}
	}
	
	public static Image CombineImages(Image imgBG, Image imgFG) {
		// opaque backdrop
		if (imgBG == null) return imgFG;
		if (imgFG == null) return imgBG;
		
		lock(combinedImages) {
			DualImage di = new DualImage(imgBG, imgFG);
			if (combinedImages.ContainsKey(di)) return combinedImages[di];
		
			Image img = _CombineImages(imgBG, imgFG);
			combinedImages[di] = img;
			return img;
		}
	}
	
	private static Image _CombineImages(Image imgBG, Image imgFG) {
		try {
			Bitmap bitmapFG = (Bitmap)imgFG;
			Bitmap bitmapBG = (Bitmap)imgBG;
			// The output is cropped to the overlap of the two images.
			int width = Math.Min(imgFG.Width, imgBG.Width);
			int height = Math.Min(imgFG.Height, imgBG.Height);
			
			Bitmap bitmapOut = new Bitmap(imgBG, width, height);
			for(int y=0; y < height; y++) {
				for(int x=0; x < width; x++) {
					Color c = bitmapFG.GetPixel(x, y);
					// all pixels are either completely transparent or completely opaque in the images we actually want to do this all for
					if (c.A >= 127) {
						bitmapOut.SetPixel(x, y, c);
					}
				}
			}
			return bitmapOut;
		} catch(Exception e) {
                      AppLog.Log(e);
			// On failure the foreground alone is returned.
			return new Bitmap(imgFG);
		}
	}

	public static Color ColorDarken(Color color, double factor) {
		return Color.FromArgb(color.A, (int) (factor * color.R), (int) (factor * color.G), (int) (factor * color.B));
	}

	public static Color ColorFromXColor(XColor color) {
		return Color.FromArgb(color.A, color.R, color.G, color.B);
	}
	
	public static XColor XColorFromColor(Color c) {
		return XColor.FromArgb(c.A, c.R, c.G, c.B);
	}
	
	public static GraphicsPath GetRoundedRectanglePath(Rectangle rect, int cornerSize) {
		GraphicsPath path = new GraphicsPath();
		Rectangle corner = new Rectangle(rect.Left, rect.Top, cornerSize, cornerSize);
		path.AddArc(corner, 180, 90);
		// The -1 keeps the right and bottom arcs inside a rectangle whose Right and Bottom lie one
		// pixel outside it.
		corner.X = rect.Right - corner.Width - 1;
		path.AddArc(corner, 270, 90);
		corner.Y = rect.Bottom - corner.Height - 1;
		path.AddArc(corner, 0, 90);
		corner.X = rect.Left;
		path.AddArc(corner, 90, 90);
		path.CloseFigure();
		return path;
	}
	
	public static Color MixColors(Color a, Color b, int percentA) {
		// percentA runs from 0 to 100. For example, 25 gives a quarter of a plus three quarters of
		// b; 128 and 0 at 25 give 32. Alpha is always opaque.
		return Color.FromArgb((a.R * percentA + b.R * (100-percentA))/100,
				 		         (a.G * percentA + b.G * (100-percentA))/100,
						         (a.B * percentA + b.B * (100-percentA))/100);
	}

	// e.g. f == 0.95 makes a darker
	// and f == 1.1 makes color brighter
	public static Color MultiplyColor(Color a, float f) {
		return Color.FromArgb(Math.Min(255, (int) (a.R * f)),
				 		         Math.Min(255, (int) (a.G * f)),
						         Math.Min(255, (int) (a.B * f)));
	}
}
}
