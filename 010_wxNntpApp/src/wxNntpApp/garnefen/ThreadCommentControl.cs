/*
 * Lays out the thread comment view, with a message panel on top and two group boxes side by side
 * below it. The left box lists the rating, image and audio values, and the right box holds the new
 * comment entry. BeforeCreateControl hooks the value labels so that a text change re-lays out the
 * whole control. It also gives the comment box a minimum height. Layout then builds every nested
 * sizer, including three bitmaps created here to show the rating radio buttons' images.
 */
using NntpApp.garnefen;
using System;
using System.Drawing;
using System.Windows.Forms.Customization;
using System.Windows.Forms;

using wx;

namespace wxNntpApp.garnefen {
    
    [CustomizationAttribute(typeof(global::NntpApp.garnefen.ThreadCommentControl))]
    public class ThreadCommentControl: ILayout, IBeforeCreateControl {

        public ThreadCommentControl() {}
        
        /// <summary>
        /// Runs before the wx windows exist, so it only subscribes to events and sets the sizes
        /// that creation will use.
        /// </summary>
        public void BeforeCreateControl(Control Control) {
			Control groupBox = Control.Controls["groupBox1"];
            Control control = groupBox.Controls["labelRatingValue"];
            ((Label) control).TextChanged += new EventHandler(Label_TextChanged);

            control = groupBox.Controls["labelImageValue"];
            ((Label) control).TextChanged += new EventHandler(Label_TextChanged);

            control = groupBox.Controls["labelAudioValue"];
            ((Label) control).TextChanged += new EventHandler(Label_TextChanged);

			Control groupBoxRight = Control.Controls["groupBoxNewComment"];
            Control commentControl = groupBoxRight.Controls["textBoxComment"];
            
            // The comment box is given a height of three font lines, with a width of -1 left to
            // the sizer, and is flagged to keep that minimum height.
            commentControl.DoRequiresMinHeight = true;
            commentControl.Size = new Size(-1, commentControl.Font.Height * 3);
        }
        
        /// <summary>
        /// The sender is a value label inside groupBox1, so Parent.Parent is the comment control
        /// itself. The left box has proportion 0, so its width follows the label text and the whole
        /// row must be recomputed.
        /// </summary>
        private void Label_TextChanged(object sender, EventArgs e) {
            // the panel size may change
            ((Control) sender).Parent.Parent.WxWidgetsControl.Layout();
        }
        
        public void Layout(Control Control) {
            Sizer sizer = Control.WxWidgetsControl.Sizer;
            
			Control panel = Control.Controls["panel3"];
			Control groupBoxRight = Control.Controls["groupBoxNewComment"];
			Control groupBox = Control.Controls["groupBox1"];
			
            // Proportion 1 gives the message panel all spare height, while the comment row below
            // keeps its natural height.
            sizer.Add(panel.WxWidgetsControl, 1, SizerFlags.Expand, 10);

			// Bottom row: the value box keeps its natural width, and the new comment box stretches
			// to fill the rest.
			Sizer sizerNew = new BoxSizer(Orientation.Horizontal);
            sizerNew.Add(groupBox.WxWidgetsControl, 0, SizerFlags.Expand | SizerFlags.Right, 10);
			sizerNew.Add(groupBoxRight.WxWidgetsControl, 1, SizerFlags.Expand);
	        sizer.Add(sizerNew, 0, SizerFlags.Expand | SizerFlags.All, 10);

			// The chat message control fills panel3 completely.
			panel.WxWidgetsControl.Sizer.Add(panel.Controls["chatMessageControl"].WxWidgetsControl, 1, SizerFlags.Expand, 0);

			// The grid holds three label and value pairs; each value label is added right after
			// its label, so they share a row.
			Sizer sizer2 = new FlexGridSizer(3, 2, 10, 10);
	        sizer2.Add(groupBox.Controls["labelRating"].WxWidgetsControl);
	        sizer2.Add(groupBox.Controls["labelRatingValue"].WxWidgetsControl, 0, SizerFlags.AlignLeft);
	        sizer2.Add(groupBox.Controls["labelImage"].WxWidgetsControl);
	        sizer2.Add(groupBox.Controls["labelImageValue"].WxWidgetsControl, 0, SizerFlags.AlignLeft);
	        sizer2.Add(groupBox.Controls["labelAudio"].WxWidgetsControl);
	        sizer2.Add(groupBox.Controls["labelAudioValue"].WxWidgetsControl, 0, SizerFlags.AlignLeft);
	        // The grid fills groupBox1, with a 10-pixel border inside the box.
	        groupBox.WxWidgetsControl.Sizer.Add(sizer2, 1, SizerFlags.Expand | SizerFlags.All, 10);

			// sizer3 stacks the comment input row above the rating and send row inside
			// groupBoxNewComment.
			Sizer sizer3 = new BoxSizer(Orientation.Vertical);
			
			sizerNew = new BoxSizer(Orientation.Horizontal);
	        sizerNew.Add(groupBoxRight.Controls["textBoxComment"].WxWidgetsControl, 1, SizerFlags.Expand);
	        sizerNew.Add(groupBoxRight.Controls["linkLabelSmiley"].WxWidgetsControl, 0, SizerFlags.Left, 10);
	        sizer3.Add(sizerNew, 0, SizerFlags.Expand | SizerFlags.Bottom, 10);
	        
	        var wParentGroupBox = groupBoxRight.WxWidgetsControl;
	        // Each radio button's Image is shown as a separate static bitmap, created as a child
	        // of the group box's wx window so it can sit in the group box's sizer. The radio
	        // button gets a 3-pixel gap and the bitmap a 10-pixel gap after it.
	        StaticBitmap bitmapGood = new StaticBitmap(wParentGroupBox, Window.UniqueID, ImageHelper.ConvertToBitmap(((RadioButton) groupBoxRight.Controls["radioButtonGood"]).Image));
	        StaticBitmap bitmapNeutral = new StaticBitmap(wParentGroupBox, Window.UniqueID, ImageHelper.ConvertToBitmap(((RadioButton) groupBoxRight.Controls["radioButtonNeutral"]).Image));
	        StaticBitmap bitmapBad = new StaticBitmap(wParentGroupBox, Window.UniqueID, ImageHelper.ConvertToBitmap(((RadioButton) groupBoxRight.Controls["radioButtonBad"]).Image));
	        
	        sizerNew = new BoxSizer(Orientation.Horizontal);
	        sizerNew.Add(groupBoxRight.Controls["labelUserRating"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical | SizerFlags.Right, 10);
	        sizerNew.Add(groupBoxRight.Controls["radioButtonGood"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical | SizerFlags.Right, 3);
	        sizerNew.Add(bitmapGood, 0, SizerFlags.AlignCenterVertical | SizerFlags.Right, 10);
	        
	        sizerNew.Add(groupBoxRight.Controls["radioButtonNeutral"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical | SizerFlags.Right, 3);
	        sizerNew.Add(bitmapNeutral, 0, SizerFlags.AlignCenterVertical | SizerFlags.Right, 10);
	        
	        sizerNew.Add(groupBoxRight.Controls["radioButtonBad"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical | SizerFlags.Right, 3);
	        sizerNew.Add(bitmapBad, 0, SizerFlags.AlignCenterVertical | SizerFlags.Right, 2);
	        sizerNew.Add(groupBoxRight.Controls["labelUserImage"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical | SizerFlags.Right, 10);
	      
	        sizerNew.Add(groupBoxRight.Controls["comboBoxImage"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical | SizerFlags.Right, 20);
	        sizerNew.Add(groupBoxRight.Controls["labelUserAudio"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical | SizerFlags.Right, 10);
	        sizerNew.Add(groupBoxRight.Controls["comboBoxAudio"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical);
	        
	        // The stretch spacer pushes the Send button to the right edge of the row.
	        sizerNew.AddStretchSpacer();
	        sizerNew.Add(groupBoxRight.Controls["buttonSend"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical);
	        sizer3.Add(sizerNew, 0, SizerFlags.Expand);
	        
	        // The whole stack fills the right group box, with a 10-pixel border.
	        groupBoxRight.WxWidgetsControl.Sizer.Add(sizer3, 1, SizerFlags.Expand | SizerFlags.All, 10);
        } 
    }
}
