/*
 * Delegate that produces a shortened string for text drawn with a given font and width.
 */
using System;
using System.Drawing;

namespace NntpApp.util
{
	public delegate String TableShortenAlgorithm(Graphics g, Font font, int width, string text);
}
