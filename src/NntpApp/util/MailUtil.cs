using System.Text.RegularExpressions;

namespace NntpApp.util
{
	public static class MailUtil
	{
		/// <summary>
		/// One '@' with a local part before it and a domain of at least two dot-separated labels
		/// after it, no spaces: "a.b@example.com" is valid, "a@b", "a@@b.c" and "a b@c.d" are not.
		/// </summary>
		private static readonly Regex Address = new Regex(@"^[^@\s]+@[A-Za-z0-9](?:[A-Za-z0-9-]*[A-Za-z0-9])?(?:\.[A-Za-z0-9](?:[A-Za-z0-9-]*[A-Za-z0-9])?)+$");

		public static bool IsValidAddress(string address)
		{
			return address != null && Address.IsMatch(address);
		}
	}
}
