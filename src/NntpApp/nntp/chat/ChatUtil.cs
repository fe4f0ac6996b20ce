using System;
using System.Text;
using NntpApp.nntp.server;
using NntpApp.util;

namespace NntpApp.nntp.chat
{
	/// <summary>
	/// The chat nickname of this program and the rules for nicknames and messages. A nickname
	/// that was never set is an anonymous one (the prefix and a number kept in the settings).
	/// </summary>
	public class ChatUtil
	{
		#region Constants
		public const string AnonymousPrefix = "Guest";
		public const int MaxNicknameLength = 20;
		public const int MaxMessageLength = 500;
		private const string ConfigNickname = "chat.nickname";
		private const string ConfigAnonymousNickname = "chat.anonymousNickname";
		#endregion

		#region Fields
		public static readonly XColor DefaultUserColor = XColor.Black;
		public static XResource resources = new XResource("ChatUtil");
		#endregion

		#region Nickname
		public static string GetNickname()
		{
			string nickname = AppConfig.Instance.GetString(ConfigNickname, "");
			if (StringUtil.IsNotEmpty(nickname)) {
				return nickname;
			}
			nickname = AppConfig.Instance.GetString(ConfigAnonymousNickname, "");
			if (StringUtil.IsEmpty(nickname)) {
				nickname = AnonymousPrefix + new Random().Next(10000, 100000);
				AppConfig.Instance.Set(ConfigAnonymousNickname, nickname);
			}
			return nickname;
		}

		public static void SetNickname(string nickname)
		{
			AppConfig.Instance.Set(ConfigNickname, nickname);
			AppConfig.Instance.Save();
		}

		/// <summary>
		/// Tells the service the nickname of this account, registering it when the settings say
		/// so; a failure is only logged.
		/// </summary>
		public static void SetServerNickname(string nickname)
		{
			try {
				using (RpcClient client = RpcClient.Chat()) {
					client.ChatSetNickname(nickname, AppConfig.Instance.GetChatRegisterNickname());
				}
			} catch (Exception e) {
				AppLog.Log("ChatUtil.SetServerNickname", e);
			}
		}

		public static bool IsAnonymous(string nickname)
		{
			return StringUtil.IsEmpty(nickname) || nickname.StartsWith(AnonymousPrefix, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Whether this program has a nickname of its own (not an anonymous one).
		/// </summary>
		public static bool IsValidNickname()
		{
			string nickname = GetNickname();
			return !IsAnonymous(nickname) && CheckNickname(nickname) != null;
		}

		/// <summary>
		/// The nickname trimmed; null when nothing is left.
		/// </summary>
		public static string NormalizeNickname(string nickname)
		{
			if (nickname == null) {
				return null;
			}
			nickname = nickname.Trim();
			return nickname.Length == 0 ? null : nickname;
		}

		/// <summary>
		/// The nickname when it is one the chat accepts (letters, digits, '-', '_' and '.', at most
		/// MaxNicknameLength, not an anonymous name), else null.
		/// </summary>
		public static string CheckNickname(string nickname)
		{
			nickname = NormalizeNickname(nickname);
			if (nickname == null || nickname.Length > MaxNicknameLength || IsAnonymous(nickname)) {
				return null;
			}
			foreach (char c in nickname) {
				if (!char.IsLetterOrDigit(c) && c != '-' && c != '_' && c != '.') {
					return null;
				}
			}
			return nickname;
		}
		#endregion

		#region Messages
		/// <summary>
		/// The message with each line break and tab made a space, trimmed and cut to
		/// MaxMessageLength.
		/// </summary>
		public static string NormalizeMessage(string message)
		{
			if (message == null) {
				return "";
			}
			StringBuilder sb = new StringBuilder(message.Length);
			foreach (char c in message.Replace("\r\n", "\n")) {
				sb.Append(c == '\r' || c == '\n' || c == '\t' ? ' ' : c);
			}
			string s = sb.ToString().Trim();
			return s.Length > MaxMessageLength ? s.Substring(0, MaxMessageLength) : s;
		}

		/// <summary>
		/// The text with the smiley's code added at its end, set apart by a space.
		/// </summary>
		public static string AddSmiley(string text, string code)
		{
			if (StringUtil.IsEmpty(text) || text.EndsWith(" ")) {
				return (text ?? "") + code + " ";
			}
			return text + " " + code + " ";
		}
		#endregion
	}
}
