/*
 * Tests XColor's HSL conversion both ways, the byte order of chat colours, and named colours
 * against System.Drawing.
 */
using System;
using NntpApp.util;
using Xunit;

namespace NntpApp.Tests
{
	public class XColorTests
	{
		/// <summary>
		/// Hue, saturation and lightness lie in 0..1. For 255,0,128 the hue is (0 - 128) / 255 + 6
		/// = 5.498, and over 6 that gives 0.9163. Lightness is (255 + 0) / 2 / 255 = 0.5.
		/// </summary>
		[Theory]
		[InlineData(255, 0, 0, 0.0, 1.0, 0.5)]
		[InlineData(0, 255, 0, 1.0 / 3, 1.0, 0.5)]
		[InlineData(0, 0, 255, 2.0 / 3, 1.0, 0.5)]
		[InlineData(255, 255, 255, 0.0, 0.0, 1.0)]
		[InlineData(128, 128, 128, 0.0, 0.0, 128 / 255.0)]
		[InlineData(255, 0, 128, 0.9163, 1.0, 0.5)]
		public void ToHSLAndBack(int r, int g, int b, double h, double s, double l)
		{
			double hh, ss, ll;
			XColor.FromArgb(r, g, b).ToHSL(out hh, out ss, out ll);
			Assert.Equal(h, hh, 3);
			Assert.Equal(s, ss, 3);
			Assert.Equal(l, ll, 3);
			Assert.Equal(XColor.FromArgb(r, g, b), XColor.FromHSL(hh, ss, ll));
		}

		[Fact]
		public void InvertedLightnessKeepsHue()
		{
			// what PushButtonBase does for the pressed text colour
			double h, s, l;
			XColor.DarkBlue.ToHSL(out h, out s, out l);
			// Using 1 - l mirrors the lightness around 0.5 while hue and saturation stay the same.
			XColor pressed = XColor.FromHSL(h, s, 1 - l);
			Assert.Equal(255, pressed.B);
			Assert.Equal(pressed.R, pressed.G);
			Assert.InRange((int)pressed.R, 100, 130);
		}

		[Fact]
		public void ChatColourKeepsRedInTheLowByte()
		{
			// 0x12,0x34,0x56 encodes as 0x563412: red sits in the low byte and blue in the high
			// one.
			XColor c = XColor.FromArgb(0x12, 0x34, 0x56);
			Assert.Equal(0x563412, XColor.EncodeChatColor(c));
			Assert.Equal(c, XColor.DecodeChatColor(0x563412));
		}

		[Fact]
		public void NamedColoursMatchSystemDrawing()
		{
			System.Drawing.Color d = System.Drawing.Color.DarkRed;
			Assert.Equal(XColor.FromArgb(d.A, d.R, d.G, d.B), XColor.DarkRed);
			Assert.NotEqual(XColor.Black, XColor.DimGray);
		}
	}
}
