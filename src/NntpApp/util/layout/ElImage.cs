using System;
using System.Drawing;

namespace NntpApp.util.layout {
    // A image element. This is a very basic class that only supports rendering
    // an image, it will never accept mouse events or similar. It is used
    // together with text elements to build more advanced layouts.
    // The image is only placed horizontally in the layout, the vertical
    // positioning depends on the surrounding text elements.
    public class ElImage : Element {
        protected Image image;
        protected bool dispose;
        protected int width, height;
        protected int posX, posY;
        protected int hMargin;

        public VAlignEnum VAlign = VAlignEnum.Middle;

        public ElImage(Image image, bool dispose, int hMargin) {
            this.image = image;
            this.dispose = dispose;
            this.width = image.Width;
            this.height = image.Height;
            this.hMargin = hMargin;
        }

        /// <summary>
        /// Wraps to the next line when the image plus both margins does not fit. Then the line
        /// height is raised to the image height before the vertical position is worked out.
        /// </summary>
        public override void Layout(LayoutContext ctx) {
            if (!ctx.FitsInLine(width + hMargin * 2)) {
                // Go to next line
                ctx.NextLine(height);
            }

            ctx.MaxHeight(height);
            ctx.CurX += hMargin;

            // We now know where the element will be positioned,
            // we can calculate it's draw position
            posX = ctx.CurX;

            if (VAlign == VAlignEnum.Top) {
                posY = ctx.CurY;
            }
            else if (VAlign == VAlignEnum.Middle) {
                // Centres the image using the line height as it stands now. For example, a 10
                // pixel image on a 16 pixel line gets posY = CurY + 3. Text laid out later that
                // raises the line height does not move it.
                posY = ctx.CurY + (ctx.LineHeight - height) / 2;
            }
            else { // Bottom
                posY = ctx.CurY + (ctx.LineHeight - height);
            }

            // Set the next position
            ctx.CurX += width + hMargin;
        }

        public override void Paint(LayoutContext ctx) {
            // Optimization, skip element if outside clip region
            if (!ctx.IsVisible(posX, posY, width, height)) {
                return;
            }

            ctx.Graphics.DrawImageUnscaled(image, posX + ctx.OffX, posY + ctx.OffY);
        }

        public override bool Contains(int x, int y) {
            return x >= posX && y >= posY && x <= (posX + width) && y <= (posY + height);
        }

        /// <summary>
        /// Disposes the image only when this element was given ownership of it. Setting the field
        /// to null makes a second call do nothing.
        /// </summary>
        public override void Dispose() {
            if (dispose && image != null) {
                try {
                    image.Dispose();
                }
                catch (Exception) {
                    // Ignore
                }
                image = null;
            }
        }
    }
}
