using System;
using System.Globalization;

namespace NntpApp.util
{
	/// <summary>
	/// Dates as HTTP headers write them (RFC 822 / RFC 1123, always in GMT), e.g.
	/// "Sun, 06 Nov 1994 08:49:37 GMT".
	/// </summary>
	public static class Rfc822Date
	{
		public static string Format(DateTime date)
		{
			return date.ToUniversalTime().ToString("r", CultureInfo.InvariantCulture);
		}
	}
}
