/*
 * Customizations that adapt the application's custom controls to wx widgets. Some only require
 * minimum sizes before creation. Others create their own wx.Window or wx.Panel, add their single
 * named child to the control's sizer, or paint themselves. The painting classes read colours and
 * values from the application control, and obtain pens and colours through the wx shared pen list
 * and the colour lookup.
 */
using System;
using NntpApp.controls;
using System.Windows.Forms.Customization;
using wx;
using System.Windows.Forms;
using System.Windows.Forms.Web;

namespace wxNntpWindows.controls
{
	/// <summary>
	/// Requires a minimum height and width before creation, then places the inner image button in
	/// the control's own sizer.
	/// </summary>
	[Customization(typeof(NntpApp.controls.CloseButton))]
	public class CloseButton : IBeforeCreateControl, ILayout
	{
		public void BeforeCreateControl(Control Control)
		{
			Control.RequiresMinHeight();
			Control.RequiresMinWidth();
		}

		public void Layout(Control Control)
		{
			Control.WxWidgetsControl.Sizer.Add(Control.Controls["imageButton"].WxWidgetsControl);
		}
	}

	[Customization(typeof(NntpApp.controls.HDividerControl2))]
	public class HDividerControl2: ICreateWxWidgetsControl, IPaint
	{
		/// <summary>
		/// Orientation comes from the design size: a 200x2 control counts as horizontal and
		/// requires a minimum height. A square or taller control counts as vertical and requires a
		/// minimum width.
		/// </summary>
		public void CreateWxWidgetsControl(Control Control)
		{
			if (Control.Size.Width > Control.Size.Height)
				Control.RequiresMinHeight();
			else
				Control.RequiresMinWidth();
			Control.WxWidgetsControl = new wx.Window (Control.WxParentContent,
				Control.WxWidgetsId, Control.DefaultPosition, Control.DefaultSize, 0, Control.Name);
		}

		public void Paint(Control Control, DC Dc)
		{
			NntpApp.controls.HDividerControl2 This = (NntpApp.controls.HDividerControl2) Control;
			wx.Pen PenA = PenList.ThePenList.FindOrCreatePen(Colour.FindOrCreateColour(This.ColorA));
			wx.Pen PenB = PenList.ThePenList.FindOrCreatePen(Colour.FindOrCreateColour(This.ColorB));

			// Draws a two-pixel divider from two adjacent one-pixel lines, ColorA first and ColorB
			// beside it. The lines run along the top edge for a horizontal divider or the left
			// edge for a vertical one, using the same width-versus-height test as creation.
			if (Control.Width > Control.Height)
			{
				Dc.Pen = PenA;
				Dc.DrawLine(0, 0, Control.Width, 0);
				Dc.Pen = PenB;
				Dc.DrawLine(0, 1, Control.Width, 1);
			}
			else
			{
				Dc.Pen = PenA;
				Dc.DrawLine(0, 0, 0, Control.Height);
				Dc.Pen = PenB;
				Dc.DrawLine(1, 0, 1, Control.Height);
			}
		}
	}

	/// <summary>
	/// Customization Dummy for WX-Window item
	/// </summary>
	[Customization(typeof(NntpApp.controls.ImageButton))]
	public class ImageButton : IBeforeCreateControl
	{
		public void BeforeCreateControl(Control Control)
		{
			Control.RequiresMinHeight();
			Control.RequiresMinWidth();
		}
	}

	[Customization(typeof(NntpApp.controls.LinkListControl))]
	public class LinkListControl: IBeforeCreateControl
	{
		public void BeforeCreateControl(Control Control)
		{
			Control.RequiresMinHeight();
			Control.RequiresMinWidth();
		}
	}

	[Customization(typeof(NntpApp.controls.NavigationButton))]
	public class NavigationButton : ILayout
	{
		public void Layout(Control Control)
		{
			Control.WxWidgetsControl.Sizer.Add(Control.Controls ["toolbar"].WxWidgetsControl, 1, wx.SizerFlags.Expand);
		}
	}

	/// <summary>
	/// Customization Dummy for WX-Window item
	/// </summary>
	[Customization(typeof(PanelSeperatorControl))]
	public class PanelSeperatorControlCustomization : IBeforeCreateControl
	{
		/// <summary>
		/// Besides requiring minimum sizes, the control is forced to 50x30 regardless of its design
		/// size.
		/// </summary>
		public void BeforeCreateControl(Control Control)
		{
			Control.RequiresMinHeight();
			Control.RequiresMinWidth();
			Control.Size = new System.Drawing.Size(50, 30);
		}
	}

	[Customization(typeof(NntpApp.controls.SplitterComponent))]
	public class SplitterComponent: ICreateWxWidgetsControl
	{
		public void CreateWxWidgetsControl(Control Control)
		{
		}
	}

	/// <summary>
	/// Customization item for webbrowser control.
	/// </summary>
	[Customization(typeof(NntpApp.controls.WebbrowserControl))]
	public class WebbrowserControl: ILayout
	{
		public void Layout(Control Control)
		{
			Control.WxWidgetsControl.Sizer.Add(Control.Controls["webBrowser"].WxWidgetsControl, 1, wx.SizerFlags.Expand, 0);
		}
	}

	/// <summary>
	/// WX Wrapper for multicolor control.
	/// </summary>
	[Customization(typeof(NntpApp.controls.XFrameControl))]
	public class XFrameControl : ICreateWxWidgetsControl, ILayout, IPaint
	{
		public void CreateWxWidgetsControl(Control Control)
		{
			Control.WxWidgetsControl = new wx.Panel (Control.WxParentContent, Control.WxWidgetsId, Control.DefaultPosition, Control.DefaultSize, 0x00010000, Control.Name);
			// The vertical sizer created here is the one Layout adds the single child to.
			Control.WxWidgetsControl.Sizer = new wx.BoxSizer (wx.Orientation.Vertical);
		}

		public void Layout(Control Control)
		{
			// Only a control with exactly one child gets that child added; with zero or several
			// children nothing is added. The 1-pixel border keeps the child off the frame drawn in
			// Paint.
			if (Control.Controls.Count == 1)
				Control.WxWidgetsControl.Sizer.Add(Control.Controls[0].WxWidgetsControl, 1, wx.SizerFlags.Expand | wx.SizerFlags.All, 1);
		}

		public void Paint(Control Control, DC PaintDc)
		{
			NntpApp.controls.XFrameControl This = (NntpApp.controls.XFrameControl) Control;
			System.Drawing.Rectangle ClientRect = Control.WxWidgetsControl.ClientRect;
			bool ControlEnabled = true;
			// The top-to-bottom gradient is drawn only when both colours are not Transparent.
			// Otherwise only the border rectangle is drawn over the client area.
			if ((This.ForeColorA != System.Drawing.Color.Transparent)
				&& (This.ForeColorB != System.Drawing.Color.Transparent)
			)
			{
				PaintDc.GradientFillLinear(ClientRect, 
					Colour.FindOrCreateColour(This.ForeColorA),
					Colour.FindOrCreateColour(This.ForeColorB), wx.Direction.South); 
			}
			wx.Pen GrayPen = PenList.ThePenList.FindOrCreatePen(new wx.Colour (ControlEnabled ? This.BorderColor : System.Drawing.Color.LightGray));
			PaintDc.Pen = GrayPen;
			PaintDc.DrawRectangle(ClientRect);
		}
	}

	/// <summary>
	/// WX Wrapper for Progress control.
	/// </summary>
	[Customization(typeof(NntpApp.controls.XProgressControl))]
	public class XProgressControl : IPaint, ICreateWxWidgetsControl
	{
		public void Paint(Control Control, DC PaintDc)
		{
			NntpApp.controls.XProgressControl This = (NntpApp.controls.XProgressControl) Control;
			// Clamps the value to the range 0 to 100; for example, 150 paints as 100 and -5 paints
			// as 0.
			int Percent = Math.Max (0, Math.Min (100, This.Value));

			System.Drawing.Rectangle Rect = Control.WxWidgetsControl.ClientRect;

			PaintDc.GradientFillLinear(Rect, 
				Colour.FindOrCreateColour(NntpApp.util.WinUtil.ColorControl),
				Colour.FindOrCreateColour(NntpApp.util.WinUtil.ColorControlLight), wx.Direction.East); 

			// The background gradient and 3D frame are drawn on every paint, even when the
			// progress value is 0.
			PaintHelper.DrawD3Rectangle(PaintDc, Rect);

			// Multiplying before dividing keeps integer precision. A 204-pixel-wide rect at 50%
			// gives 50*200/100 = 100, while 0% gives 0 and draws no bar.
			int ProgressWidth = (Percent * (Rect.Width - 4)/100);
			if (ProgressWidth > 0)
			{
				PaintDc.GradientFillLinear(1, 1, ProgressWidth +3, Rect.Height - 1,
					Colour.FindOrCreateColour(NntpApp.controls.XProgressControl.ColorProgressA),
					Colour.FindOrCreateColour(NntpApp.controls.XProgressControl.ColorProgressB), 
					wx.Direction.East); 
			}
		}

		public void CreateWxWidgetsControl(Control Control)
		{
			// Unlike the divider, this window is created with the control's InitialSize rather
			// than DefaultSize.
			Control.WxWidgetsControl = new Window(Control.WxParentContent, 
				Control.WxWidgetsId, Control.DefaultPosition, Control.InitialSize, 
				0x00010000, Control.Name);
		}
	}
}
