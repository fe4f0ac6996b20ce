/*
 * Arranges the child controls of ZalraDor.garnefen.ThreadCommentControl in wxWidgets sizers, and
 * the attribute below ties this class to that control. BeforeCreateControl sets sizing hints on
 * the comment text box and the rating controls. Layout then places every child: the comment
 * history panel on top and, below it, one row holding the average-rating group and the
 * add-new-comment group. Both methods find children by name strings, so these must match the child
 * control names. Layout adds to sizers it reads from the main control, the history panel and both
 * group boxes, so those sizers must already exist when it runs.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using System.Drawing;

namespace wxZalraDor.garnefen
{
    [CustomizationAttribute(typeof(ZalraDor.garnefen.ThreadCommentControl))]
    public class ThreadCommentControlCustomization : ILayout, IBeforeCreateControl
    {
        /// <summary>
        /// Marks which children need their minimum width or height kept. The rating controls in
        /// both groups get both flags, while the comment text box gets only the height flag.
        /// </summary>
        public void BeforeCreateControl(Control Control)
        {
            var groupBoxAddNewComment = Control.Controls["groupBoxAddNewComment"];
            groupBoxAddNewComment.Controls["textBoxAddNewCommentComment"].DoRequiresMinHeight = true;
            // The text box is made three lines of its own font tall, so a font height of 13 gives
            // a height of 39.
            groupBoxAddNewComment.Controls["textBoxAddNewCommentComment"].Size = new Size(-1, groupBoxAddNewComment.Controls["textBoxAddNewCommentComment"].Font.Height * 3);
            groupBoxAddNewComment.Controls["ratingControlAddNewCommentImage"].DoRequiresMinWidth = true;
            groupBoxAddNewComment.Controls["ratingControlAddNewCommentImage"].DoRequiresMinHeight = true;
            groupBoxAddNewComment.Controls["ratingControlAddNewCommentAudio"].DoRequiresMinWidth = true;
            groupBoxAddNewComment.Controls["ratingControlAddNewCommentAudio"].DoRequiresMinHeight = true;

            var groupBoxAverageRating = Control.Controls["groupBoxAverageRating"];
            groupBoxAverageRating.Controls["ratingControlAveragePopularity"].DoRequiresMinWidth = true;
            groupBoxAverageRating.Controls["ratingControlAveragePopularity"].DoRequiresMinHeight = true;
            groupBoxAverageRating.Controls["ratingControlAverageRating"].DoRequiresMinWidth = true;
            groupBoxAverageRating.Controls["ratingControlAverageRating"].DoRequiresMinHeight = true;
            groupBoxAverageRating.Controls["ratingControlAverageImage"].DoRequiresMinWidth = true;
            groupBoxAverageRating.Controls["ratingControlAverageImage"].DoRequiresMinHeight = true;
            groupBoxAverageRating.Controls["ratingControlAverageAudio"].DoRequiresMinWidth = true;
            groupBoxAverageRating.Controls["ratingControlAverageAudio"].DoRequiresMinHeight = true;
        }

        /// <summary>
        /// Builds the layout from nested sizers. Within each sizer the order of the Add calls sets
        /// the position, and the flex grid sizers fill their cells row by row, so reordering the
        /// calls moves controls into other cells.
        /// </summary>
        public void Layout(Control Control)
        {
            var panelCommentHistory = Control.Controls["panelCommentHistory"];
            var groupBoxAddNewComment = Control.Controls["groupBoxAddNewComment"];
            var groupBoxAverageRating = Control.Controls["groupBoxAverageRating"];

            var sizerMain = Control.WxWidgetsControl.Sizer;
            // Proportion 1 lets the history panel take all the extra height, while the bottom row,
            // added with 0, keeps only the height it needs.
            sizerMain.Add(panelCommentHistory.WxWidgetsControl, 1, wx.SizerFlags.Expand, 10);
            var sizerCommentBottom = new wx.BoxSizer(wx.Orientation.Horizontal);
            // The average-rating group keeps its natural width and has a 10-pixel gap on its
            // right. The add-new-comment group, with proportion 1, takes the rest of the row.
            sizerCommentBottom.Add(groupBoxAverageRating.WxWidgetsControl, 0, wx.SizerFlags.Expand | wx.SizerFlags.Right, 10);
            sizerCommentBottom.Add(groupBoxAddNewComment.WxWidgetsControl, 1, wx.SizerFlags.Expand);
            sizerMain.Add(sizerCommentBottom, 0, wx.SizerFlags.Expand | wx.SizerFlags.All, 10);

            
            // The history panel's own sizer holds only the chat message control, stretched to fill
            // the panel.
            var sizerChatMessages = panelCommentHistory.WxWidgetsControl.Sizer;
            sizerChatMessages.Add(panelCommentHistory.Controls["chatMessageControl"].WxWidgetsControl, 1, wx.SizerFlags.Expand, 0);

            // Four rows of label and value pairs with 10-pixel gaps both ways: popularity, rating,
            // image and audio. ReserveSpaceEvenIfHidden keeps a cell's space when its control is
            // hidden, so the rows don't shift.
            var sizerAverageRating = new wx.FlexGridSizer(4, 2, 10, 10);
            sizerAverageRating.Add(groupBoxAverageRating.Controls["labelAveragePopularity"].WxWidgetsControl);
            // The popularity cell puts the rating control and the comment count label in one
            // horizontal sizer, so the two share the second column of the first row.
            var sizerAveragePopularity = new wx.BoxSizer(wx.Orientation.Horizontal);
            sizerAveragePopularity.Add(groupBoxAverageRating.Controls["ratingControlAveragePopularity"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenterVertical | wx.SizerFlags.ReserveSpaceEvenIfHidden);
            sizerAveragePopularity.Add(groupBoxAverageRating.Controls["labelAverageRatingCountComments"].WxWidgetsControl, 0, wx.SizerFlags.ReserveSpaceEvenIfHidden);
            sizerAverageRating.Add(sizerAveragePopularity, 0, wx.SizerFlags.ReserveSpaceEvenIfHidden);
            sizerAverageRating.Add(groupBoxAverageRating.Controls["labelAverageRating"].WxWidgetsControl);
            sizerAverageRating.Add(groupBoxAverageRating.Controls["ratingControlAverageRating"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenterVertical | wx.SizerFlags.ReserveSpaceEvenIfHidden);
            sizerAverageRating.Add(groupBoxAverageRating.Controls["labelAverageImage"].WxWidgetsControl);
            sizerAverageRating.Add(groupBoxAverageRating.Controls["ratingControlAverageImage"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenterVertical | wx.SizerFlags.ReserveSpaceEvenIfHidden);
            sizerAverageRating.Add(groupBoxAverageRating.Controls["labelAverageAudio"].WxWidgetsControl);
            sizerAverageRating.Add(groupBoxAverageRating.Controls["ratingControlAverageAudio"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenterVertical | wx.SizerFlags.ReserveSpaceEvenIfHidden);
            groupBoxAverageRating.WxWidgetsControl.Sizer.Add(sizerAverageRating, 1, wx.SizerFlags.Expand | wx.SizerFlags.All, 0);
            
            // Three rows, two columns, a 5-pixel row gap and no column gap. The cells fill as:
            // spacer and rating row, rating label and comment box, spacer and buttons. The spacers
            // leave column 0 empty in the first and third rows.
            var sizerNewComment = new wx.FlexGridSizer(3, 2, 5, 0);
            sizerNewComment.AddSpacer(0);

            var wxw = groupBoxAddNewComment.WxWidgetsControl;
            // Each radio button's Image is converted to a bitmap and shown in a separate
            // StaticBitmap, parented to the group box's wx window and placed right after its
            // button.
            var radioButtonAddNewCommentGood = ImageHelper.ConvertToBitmap(((RadioButton)groupBoxAddNewComment.Controls["radioButtonAddNewCommentGood"]).Image);
            var radioButtonAddNewCommentNeutral = ImageHelper.ConvertToBitmap(((RadioButton)groupBoxAddNewComment.Controls["radioButtonAddNewCommentNeutral"]).Image);
            var radioButtonAddNewCommentBad = ImageHelper.ConvertToBitmap(((RadioButton)groupBoxAddNewComment.Controls["radioButtonAddNewCommentBad"]).Image);

            var pictureBox1 = new wx.StaticBitmap(wxw, wx.Window.UniqueID, radioButtonAddNewCommentGood);
            var pictureBox2 = new wx.StaticBitmap(wxw, wx.Window.UniqueID, radioButtonAddNewCommentNeutral);
            var pictureBox3 = new wx.StaticBitmap(wxw, wx.Window.UniqueID, radioButtonAddNewCommentBad);
            
            var sizerRatings = new wx.BoxSizer(wx.Orientation.Horizontal);
            // A right border of 0 puts each picture tight against its button, and the picture's
            // 10-pixel right border sets the gap before the next choice.
            sizerRatings.Add(groupBoxAddNewComment.Controls["radioButtonAddNewCommentGood"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenterVertical | wx.SizerFlags.Right, 0);
            sizerRatings.Add(pictureBox1, 0, wx.SizerFlags.AlignCenterVertical | wx.SizerFlags.Right, 10);
            sizerRatings.Add(groupBoxAddNewComment.Controls["radioButtonAddNewCommentNeutral"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenterVertical | wx.SizerFlags.Right, 0);
            sizerRatings.Add(pictureBox2, 0, wx.SizerFlags.AlignCenterVertical | wx.SizerFlags.Right, 10);
            sizerRatings.Add(groupBoxAddNewComment.Controls["radioButtonAddNewCommentBad"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenterVertical | wx.SizerFlags.Right, 0);
            sizerRatings.Add(pictureBox3, 0, wx.SizerFlags.AlignCenterVertical | wx.SizerFlags.Right, 10);
            // The image and audio labels sit 3 pixels before their rating controls, with 20 pixels
            // between the two pairs.
            sizerRatings.Add(groupBoxAddNewComment.Controls["labelAddNewCommentImage"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenterVertical | wx.SizerFlags.Right, 3);
            sizerRatings.Add(groupBoxAddNewComment.Controls["ratingControlAddNewCommentImage"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenterVertical | wx.SizerFlags.Right, 20);
            sizerRatings.Add(groupBoxAddNewComment.Controls["labelAddNewCommentAudio"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenterVertical | wx.SizerFlags.Right, 3);
            sizerRatings.Add(groupBoxAddNewComment.Controls["ratingControlAddNewCommentAudio"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenterVertical);
            sizerNewComment.Add(sizerRatings, 0, 0);
            // This label lands in column 0 of the second row, beside the comment box.
            sizerNewComment.Add(groupBoxAddNewComment.Controls["labelAddNewCommentRating"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenterVertical | wx.SizerFlags.Right, 10);
            
            var sizerComment = new wx.BoxSizer(wx.Orientation.Horizontal);
            // The text box takes all of the row's extra width, and the smiley link gets a 10-pixel
            // gap on its left.
            sizerComment.Add(groupBoxAddNewComment.Controls["textBoxAddNewCommentComment"].WxWidgetsControl, 1, wx.SizerFlags.Expand);
            sizerComment.Add(groupBoxAddNewComment.Controls["linkLabelAddNewCommentSmiley"].WxWidgetsControl, 0, wx.SizerFlags.Left, 10);
            // The 5-pixel bottom border keeps the comment box off the buttons in the row below.
            sizerNewComment.Add(sizerComment, 1, wx.SizerFlags.Expand | wx.SizerFlags.Bottom, 5);
            sizerNewComment.AddSpacer(0);

            var sizerButtons = new wx.BoxSizer(wx.Orientation.Horizontal);
            sizerButtons.Add(groupBoxAddNewComment.Controls["buttonAddNewCommentSend"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenterVertical);
            // Eight pixels separate Send from Reset.
            sizerButtons.AddSpacer(8);
            sizerButtons.Add(groupBoxAddNewComment.Controls["buttonAddNewCommentReset"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenterVertical);
            sizerNewComment.Add(sizerButtons, 0, 0);

            // Only column 1 grows, so the rating row, the comment box and the buttons widen with
            // the group box, while column 0 stays as wide as its label.
            sizerNewComment.AddGrowableCol(1);
            // The finished grid fills the group box's existing sizer with no border.
            groupBoxAddNewComment.WxWidgetsControl.Sizer.Add(sizerNewComment, 1, wx.SizerFlags.Expand | wx.SizerFlags.All, 0);
        }
    }
}
