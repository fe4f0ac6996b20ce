/*
 * Guards the web interface with one process-wide session ID that is sent as the "zalrador" cookie.
 * The ID is computed lazily from the configured login, password and a random nonce. It is
 * recomputed when the account changes, so earlier cookies stop matching. CheckLogin accepts a
 * request that carries the current cookie. Otherwise it admits a local request when an account is
 * configured and gives it the cookie.
 */
using System;
using System.Security.Cryptography;
using System.Text;

using NntpApp.util;
using NntpApp.util.httpd;
using NntpApp.nntp;

namespace NntpApp.web
{
	public class WebSession
	{
		private static object syncInitSessionID = new object();
		private static string sessionID = null;
		private static bool initEventHandler = false;

		public WebSession()
		{
		}

		public static string GetSessionID()
		{
			// Reads without the lock; InitSessionID checks again under the lock so only one caller
			// computes the ID.
			if (sessionID == null)
				InitSessionID();

			return sessionID;
		}

		private static void InitSessionID()
		{
			lock (syncInitSessionID)
			{
				if (sessionID != null)
					return;

				// Subscribes to account changes only once, even though the ID can be recomputed
				// many times.
				if (!initEventHandler)
				{
					AppEvents.AccountChanged += AppEvents_AccountChanged;
					initEventHandler = true;
				}

				sessionID = CalcSessionID(
					AppConfig.Instance.GetLogin(),
					PlatformSpecific.Instance.GetPassword());
			}
		}

		/// <summary>
		/// Because of the random 32-byte nonce, each call gives a different ID even for the same
		/// credentials. The call also replaces the static sessionID as a side effect.
		/// </summary>
		public static string CalcSessionID(string username, string password)
		{
			byte[] nonce = new byte[32];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
			{
				rng.GetBytes(nonce);
			}
			string str = string.Format("{0}/{1}/zalrador/{2}", username, password, Convert.ToBase64String(nonce));
			byte[] hash;
			using (SHA256 sha = SHA256.Create())
			{
				hash = sha.ComputeHash(Encoding.UTF8.GetBytes(str));
			}

			var res = new StringBuilder(64);

			// Each hash byte becomes two letters from 'a' to 'p', one per nibble, which gives 64
			// characters. For example, byte 0x3C gives "dm".
			foreach (byte b in hash)
			{
				char c = (char)b;
				res.Append((char)('a' + ((c >> 4) & 0x0F)));
				res.Append((char)('a' + ((c >> 0) & 0x0F)));
			}

			sessionID = res.ToString();
			return res.ToString();
		}

		public static bool CheckLogin(HttpRequest req, HttpResponse res)
		{
			// Local requests also get in without a cookie, but only once an account is configured.
			if (ContainsValidSessionCookie(req))
				return true;

			if (IsLocalRequest(req) &&
				AppConfig.Instance.IsAccountConfigured)
			{
				SetSessionCookie(res);
				return true;
			}

			return false;
		}

		private static bool IsLocalRequest(HttpRequest req)
		{
			return IsIPAddress(req, "127.0.0.1") ||
				IsIPAddress(req, NetworkUtil.GetIPAddress());
		}

		/// <summary>
		/// Matches the bare address or the address followed by ":port".
		/// </summary>
		private static bool IsIPAddress(HttpRequest req, string checkAddress)
		{
			if (StringUtil.IsNotEmpty(req.RemoteAddress) && StringUtil.IsNotEmpty(checkAddress))
			{
				return req.RemoteAddress == checkAddress ||
					req.RemoteAddress.StartsWith(checkAddress + ":");
			}

			return false;
		}

		public static bool ContainsValidSessionCookie(HttpRequest req)
		{
			if (!AppConfig.Instance.IsAccountConfigured)
				return false;

			// Cookie headers are searched for the "zalrador=<id>" substring rather than parsed,
			// and nothing matches while no account is configured.
			string validValue = "zalrador=" + GetSessionID();

			foreach (string c in req.Header.GetAll("cookie"))
			{
				if (c.Contains(validValue))
					return true;
			}

			return false;
		}

		public static void SetSessionCookie(HttpResponse res)
		{
			res.Header.Set("Set-Cookie", "zalrador=" + GetSessionID() + "; path=/");
		}

		/// <summary>
		/// Clears and recomputes the ID under the same lock InitSessionID uses, so readers never
		/// see a half-made value.
		/// </summary>
		private static void AppEvents_AccountChanged()
		{
			lock (syncInitSessionID)
			{
				sessionID = null;
				InitSessionID();
			}
		}
	}
}
