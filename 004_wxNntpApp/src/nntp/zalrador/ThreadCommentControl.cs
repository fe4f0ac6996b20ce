/*
 * Lays out the thread comment view: a chat panel on top that takes the spare height, and below it
 * a row with a rating summary box and a new-comment box. BeforeCreateControl subscribes to text
 * changes on the summary box's three value labels, so the layout is redone when their text
 * changes. Layout adds to sizers that the control, the chat panel and both group boxes already
 * own. It also creates three bitmaps so that each rating radio button is followed by its picture.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using System.Drawing;
using System.Drawing.Drawing2D;
using NntpCore;
using NntpCore.Vendor;

namespace wxNntpApp.nntp.zalrador {
	using NntpApp.nntp.server;

	[CustomizationAttribute(typeof(NntpApp.nntp.server.ThreadCommentControl))]
	public class ThreadCommentControl : ILayout, IBeforeCreateControl {
		public ThreadCommentControl() {
		}

		public void BeforeCreateControl(Control Control) {
			// Each value label is cast to Label to reach its TextChanged event, and all three
			// share one handler.
			Control groupBox = Control.Controls["groupBox1"];
			((Label)groupBox.Controls["labelRatingValue"]).TextChanged += Label_TextChanged;
			((Label)groupBox.Controls["labelImageValue"]).TextChanged += Label_TextChanged;
			((Label)groupBox.Controls["labelAudioValue"]).TextChanged += Label_TextChanged;
		}

		/// <summary>
		/// The sender's parent is groupBox1 and that box's parent is this control. Laying out the
		/// outer control again lets the summary box resize when a value's text grows or shrinks.
		/// </summary>
		void Label_TextChanged(object sender, EventArgs e) {
			((Control)sender).Parent.Parent.WxWidgetsControl.Layout();
		}

		public void Layout(Control Control) {
			Control chatControl = Control.Controls["panel3"];
			Control box2 = Control.Controls["groupBoxNewComment"];
			Control box1 = Control.Controls["groupBox1"];
			wx.Sizer vs = Control.WxWidgetsControl.Sizer;

			vs.Add(chatControl.WxWidgetsControl, 1, wx.SizerFlags.GROW | wx.SizerFlags.EXPAND, 10);

			wx.Sizer hs = new wx.BoxSizer(wx.Orientation.wxHORIZONTAL);
			// The summary box keeps its natural width with a 10-pixel gap. The comment box, with
			// proportion 1, takes the rest of the row's width.
			hs.Add(box1.WxWidgetsControl, 0, wx.SizerFlags.EXPAND | wx.SizerFlags.RIGHT, 10);
			hs.Add(box2.WxWidgetsControl, 1, wx.SizerFlags.GROW | wx.SizerFlags.EXPAND);

			vs.Add(hs, 0, wx.SizerFlags.EXPAND | wx.SizerFlags.TOP | wx.SizerFlags.LEFT | wx.SizerFlags.RIGHT | wx.SizerFlags.BOTTOM, 10);

			chatControl.WxWidgetsControl.Sizer.Add(chatControl.Controls["chatMessageControl"].WxWidgetsControl, 1, wx.SizerFlags.GROW | wx.SizerFlags.EXPAND, 0);

			// Three rows by two columns, each caption next to its value; labelRating and
			// labelRatingValue fill row one.
			wx.Sizer box1sizer = new wx.FlexGridSizer(3, 2, 10, 10);
			box1sizer.Add(box1.Controls["labelRating"].WxWidgetsControl);
			// Reserving space for a hidden value label keeps the grid's column width the same when
			// that value is hidden.
			box1sizer.Add(box1.Controls["labelRatingValue"].WxWidgetsControl, 0, wx.SizerFlags.RESERVE_SPACE_EVEN_IF_HIDDEN);

			box1sizer.Add(box1.Controls["labelImage"].WxWidgetsControl);
			box1sizer.Add(box1.Controls["labelImageValue"].WxWidgetsControl, 0, wx.SizerFlags.RESERVE_SPACE_EVEN_IF_HIDDEN);

			box1sizer.Add(box1.Controls["labelAudio"].WxWidgetsControl);
			box1sizer.Add(box1.Controls["labelAudioValue"].WxWidgetsControl, 0, wx.SizerFlags.RESERVE_SPACE_EVEN_IF_HIDDEN);

			box1.WxWidgetsControl.Sizer.Add(box1sizer, 1, wx.SizerFlags.GROW | wx.SizerFlags.EXPAND | wx.SizerFlags.TOP | wx.SizerFlags.LEFT | wx.SizerFlags.RIGHT | wx.SizerFlags.BOTTOM, 10);

			wx.Sizer vs_2 = new wx.BoxSizer(wx.Orientation.wxVERTICAL);
			wx.Sizer hs_2 = new wx.BoxSizer(wx.Orientation.wxHORIZONTAL);
			hs_2.Add(box2.Controls["textBoxComment"].WxWidgetsControl, 1, wx.SizerFlags.EXPAND);
			hs_2.Add(box2.Controls["linkLabelSmiley"].WxWidgetsControl, 0, wx.SizerFlags.LEFT, 10);
			vs_2.Add(hs_2, 0, wx.SizerFlags.EXPAND | wx.SizerFlags.BOTTOM, 10);

			// Each radio button's Image is converted to a bitmap and shown in a separate
			// StaticBitmap child of the comment box, which is placed right after its radio button
			// below.
			wx.StaticBitmap bmpGood = new wx.StaticBitmap(box2.WxWidgetsControl, wx.Window.UniqueID, ImageHelper.ConvertToBitmap(((RadioButton)box2.Controls["radioButtonGood"]).Image));
			wx.StaticBitmap bmpNeutral = new wx.StaticBitmap(box2.WxWidgetsControl, wx.Window.UniqueID, ImageHelper.ConvertToBitmap(((RadioButton)box2.Controls["radioButtonNeutral"]).Image));
			wx.StaticBitmap bmpBad = new wx.StaticBitmap(box2.WxWidgetsControl, wx.Window.UniqueID, ImageHelper.ConvertToBitmap(((RadioButton)box2.Controls["radioButtonBad"]).Image));

			hs_2 = new wx.BoxSizer(wx.Orientation.wxHORIZONTAL);
			hs_2.Add(box2.Controls["labelUserRating"].WxWidgetsControl, 0, wx.SizerFlags.ALIGN_CENTER_VERTICAL | wx.SizerFlags.RIGHT, 10);
			hs_2.Add(box2.Controls["radioButtonGood"].WxWidgetsControl, 0, wx.SizerFlags.ALIGN_CENTER_VERTICAL | wx.SizerFlags.RIGHT, 5);
			hs_2.Add(bmpGood, 0, wx.SizerFlags.ALIGN_CENTER_VERTICAL | wx.SizerFlags.RIGHT, 10);
			hs_2.Add(box2.Controls["radioButtonNeutral"].WxWidgetsControl, 0, wx.SizerFlags.ALIGN_CENTER_VERTICAL | wx.SizerFlags.RIGHT, 5);
			hs_2.Add(bmpNeutral,0,  wx.SizerFlags.ALIGN_CENTER_VERTICAL | wx.SizerFlags.RIGHT, 10);
			hs_2.Add(box2.Controls["radioButtonBad"].WxWidgetsControl, 0, wx.SizerFlags.ALIGN_CENTER_VERTICAL | wx.SizerFlags.RIGHT, 5);
			hs_2.Add(bmpBad, 0, wx.SizerFlags.ALIGN_CENTER_VERTICAL | wx.SizerFlags.RIGHT, 2);
			hs_2.Add(box2.Controls["labelUserImage"].WxWidgetsControl, 0, wx.SizerFlags.ALIGN_CENTER_VERTICAL | wx.SizerFlags.RIGHT, 10);
			hs_2.Add(box2.Controls["comboBoxImage"].WxWidgetsControl, 0, wx.SizerFlags.ALIGN_CENTER_VERTICAL| wx.SizerFlags.RIGHT, 20);
			hs_2.Add(box2.Controls["labelUserAudio"].WxWidgetsControl, 0, wx.SizerFlags.ALIGN_CENTER_VERTICAL | wx.SizerFlags.RIGHT, 10);
			hs_2.Add(box2.Controls["comboBoxAudio"].WxWidgetsControl, 0, wx.SizerFlags.ALIGN_CENTER_VERTICAL);
			// The stretch spacer takes the spare width, so the Send button sits at the right end
			// of the rating row.
			hs_2.AddStretchSpacer(1);
			hs_2.Add(box2.Controls["buttonSend"].WxWidgetsControl, 0, wx.SizerFlags.ALIGN_CENTER_VERTICAL);
			vs_2.Add(hs_2, 0, wx.SizerFlags.EXPAND);
			box2.WxWidgetsControl.Sizer.Add(vs_2, 1, wx.SizerFlags.GROW | wx.SizerFlags.EXPAND | wx.SizerFlags.TOP | wx.SizerFlags.LEFT | wx.SizerFlags.RIGHT | wx.SizerFlags.BOTTOM, 10);
		}
	}
}
