/*
 * Lays out the ZalraDor search form. xFrameControl fills the form's own sizer, and every other
 * control goes into a new vertical sizer that becomes xFrameControl's sizer at the end. The top
 * holds a two-column grid of labels and inputs. Below it come the result areas for articles,
 * images and threads, each with its own bar. Before the controls are created, the search box is
 * flagged to require a minimum width.
 */
using Nntp = NntpApp.nntp;
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using wx = global::wx;
using forms = System.Windows.Forms;
using NntpApp.util;
using ZalraDor.search;


namespace wxNntpApp.nntp.zalrador
{
	[CustomizationAttribute(typeof(ZalraDor.search.ZalraDorSearchForm))]
	public class ZalraDorSearchForm : forms.Customization.ILayout, IBeforeCreateControl
	{

		public void BeforeCreateControl(forms.Control Control)
		{
			Control BaseControl = Control.Controls["xFrameControl"];
			BaseControl.Controls["textBoxSearch"].DoRequiresMinWidth = true;
		}
		public void Layout(forms.Control Control)
		{
			wx.Sizer baseSizer = new wx.BoxSizer(wx.Orientation.wxVERTICAL);
			forms.Control BaseControl = Control.Controls["xFrameControl"];

			Control.WxWidgetsControl.Sizer.Add(BaseControl.WxWidgetsControl, 1, wx.SizerFlags.wxEXPAND);

			// A 3x2 grid with 10px gaps, filled row by row: an empty cell and the language
			// selector, then label1 and the search row, then label2 and the category row. This
			// puts the right-aligned labels in the left column.
			wx.Sizer Sizer = new wx.FlexGridSizer(3, 2, 10, 10);
			Sizer.AddSpacer(0);
			Sizer.Add(BaseControl.Controls["languageSelectControl"].WxWidgetsControl, 0, wx.SizerFlags.wxALIGN_CENTER_VERTICAL);
			Sizer.Add(BaseControl.Controls["label1"].WxWidgetsControl, 0, wx.SizerFlags.wxALIGN_CENTER_VERTICAL | wx.SizerFlags.wxALIGN_RIGHT);


			wx.Sizer subSizer = new wx.BoxSizer(wx.Orientation.wxHORIZONTAL);
			subSizer.Add(BaseControl.Controls["textBoxSearch"].WxWidgetsControl, 0, wx.SizerFlags.wxALIGN_CENTER_VERTICAL | wx.SizerFlags.wxLEFT, 0);
			subSizer.AddSpacer(10);
			subSizer.Add(BaseControl.Controls["buttonGo"].WxWidgetsControl, 0, wx.SizerFlags.wxALIGN_CENTER_VERTICAL | wx.SizerFlags.wxRIGHT, 0);
			subSizer.AddSpacer(10);

			Sizer.Add(subSizer);

			Sizer.Add(BaseControl.Controls["label2"].WxWidgetsControl, 0, wx.SizerFlags.wxALIGN_CENTER_VERTICAL | wx.SizerFlags.wxALIGN_RIGHT);

			// The category combo, followed by the four result-type radio buttons, each followed by
			// a 10px gap.
			subSizer = new wx.BoxSizer(wx.Orientation.wxHORIZONTAL);
			subSizer.Add(BaseControl.Controls["comboCategory"].WxWidgetsControl, 0, wx.SizerFlags.wxALIGN_CENTER_VERTICAL | wx.SizerFlags.wxRIGHT, 0);
			subSizer.AddSpacer(10);
			subSizer.Add(BaseControl.Controls["radioTypeArticles"].WxWidgetsControl, 0, wx.SizerFlags.wxALIGN_CENTER_VERTICAL | wx.SizerFlags.wxRIGHT, 0);

			subSizer.AddSpacer(10);
			subSizer.Add(BaseControl.Controls["radioTypeImages"].WxWidgetsControl, 0, wx.SizerFlags.wxALIGN_CENTER_VERTICAL | wx.SizerFlags.wxRIGHT, 0);
			subSizer.AddSpacer(10);
			subSizer.Add(BaseControl.Controls["radioTypeThreads"].WxWidgetsControl, 0, wx.SizerFlags.wxALIGN_CENTER_VERTICAL | wx.SizerFlags.wxRIGHT, 0);
			subSizer.AddSpacer(10);
			subSizer.Add(BaseControl.Controls["radioTypeFiles"].WxWidgetsControl, 0, wx.SizerFlags.wxALIGN_CENTER_VERTICAL | wx.SizerFlags.wxRIGHT, 0);
			subSizer.AddSpacer(10);

			Sizer.Add(subSizer);

			// The grid keeps its natural width with 10px margins at the sides and top, and is
			// followed by a 10px gap.
			baseSizer.Add(Sizer, 0, wx.SizerFlags.wxLEFT | wx.SizerFlags.wxRIGHT | wx.SizerFlags.wxTOP, 10);baseSizer.AddSpacer(10);


			// The table, web browser, thumbnail and thread table below use proportion 1. wx gives
			// hidden items no space, so whichever of them are shown share the spare height.
			baseSizer.Add(BaseControl.Controls["zalraDorNoResultsControl"].WxWidgetsControl, 0, wx.SizerFlags.wxLEFT | wx.SizerFlags.wxRIGHT | wx.SizerFlags.wxTOP, 10);
			baseSizer.Add(BaseControl.Controls["articleButtonsBar"].WxWidgetsControl, 0, wx.SizerFlags.wxLEFT | wx.SizerFlags.wxRIGHT | wx.SizerFlags.wxTOP | wx.SizerFlags.wxEXPAND, 10);

			// articles table
			baseSizer.Add(BaseControl.Controls["table"].WxWidgetsControl, 1, wx.SizerFlags.wxLEFT | wx.SizerFlags.wxRIGHT | wx.SizerFlags.wxBOTTOM | wx.SizerFlags.wxEXPAND
				, 10);

			// image viewer
			baseSizer.Add(BaseControl.Controls["webbrowserControl"].WxWidgetsControl, 1, wx.SizerFlags.wxLEFT | wx.SizerFlags.wxRIGHT | wx.SizerFlags.wxBOTTOM | wx.SizerFlags.wxEXPAND
				, 10);

			wx.Sizer subTabSizer = new wx.BoxSizer(wx.Orientation.wxHORIZONTAL);
			subTabSizer.Add(BaseControl.Controls["labelImagePage"].WxWidgetsControl);
			subTabSizer.AddSpacer(10);
			subTabSizer.Add(BaseControl.Controls["imageNavigationButtons"].WxWidgetsControl);
			subTabSizer.AddSpacer(10);
			subTabSizer.Add(BaseControl.Controls["linkListPages"].WxWidgetsControl);

			// The image page row holds the label, the navigation buttons and the page links, with
			// margins only on the left and top.
			baseSizer.Add(subTabSizer, 0
				, wx.SizerFlags.wxLEFT | wx.SizerFlags.wxTOP, 10);


			// image toolbar
			subSizer = new wx.BoxSizer(wx.Orientation.wxHORIZONTAL);
			// In a horizontal sizer, wxEXPAND stretches the bar vertically. The wrapping sizer is
			// added with default flags, so the bar keeps its natural width.
			subSizer.Add(BaseControl.Controls["imageButtonBar"].WxWidgetsControl, 0, wx.SizerFlags.wxLEFT | wx.SizerFlags.wxRIGHT | wx.SizerFlags.wxTOP | wx.SizerFlags.wxEXPAND, 10);
			baseSizer.Add(subSizer);
			// This label uses a 20px margin where its neighbours use 10px.
			baseSizer.Add(BaseControl.Controls["labelNoImageResults"].WxWidgetsControl, 0, wx.SizerFlags.wxLEFT | wx.SizerFlags.wxRIGHT | wx.SizerFlags.wxTOP | wx.SizerFlags.wxEXPAND, 20);
			
	
			// image viewer
			baseSizer.Add(BaseControl.Controls["thumbnailControl"].WxWidgetsControl, 1, wx.SizerFlags.wxLEFT | wx.SizerFlags.wxRIGHT | wx.SizerFlags.wxBOTTOM | wx.SizerFlags.wxEXPAND
				, 10);

            baseSizer.Add(BaseControl.Controls["threadButtonBar"].WxWidgetsControl, 0, wx.SizerFlags.wxLEFT | wx.SizerFlags.wxRIGHT | wx.SizerFlags.wxTOP | wx.SizerFlags.wxEXPAND, 10);
			
			// thread table
			baseSizer.Add(BaseControl.Controls["tableThreads"].WxWidgetsControl, 1, wx.SizerFlags.wxLEFT | wx.SizerFlags.wxRIGHT | wx.SizerFlags.wxBOTTOM | wx.SizerFlags.wxEXPAND
				, 10);

			// From here baseSizer is xFrameControl's sizer and places everything added above.
			BaseControl.WxWidgetsControl.Sizer = baseSizer;
		}

	}
}
