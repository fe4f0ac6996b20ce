using System;
using System.Collections.Generic;
using NntpApp.util;

namespace NntpApp.nntp.chat
{
	/// <summary>
	/// A user in the chat room. Two users are the same when their nicknames are.
	/// </summary>
	public class ChatUser
	{
		#region Fields
		/// <summary>
		/// Admins first, then by nickname ignoring case.
		/// </summary>
		public static readonly IComparer<ChatUser> SortAdminName = new AdminNameComparer();

		public string Nickname;
		public bool IsAdmin;
		/// <summary>
		/// The nickname is registered with an account.
		/// </summary>
		public bool IsKnown;
		/// <summary>
		/// The user has written since joining.
		/// </summary>
		public bool IsActive;
		public XColor Color = ChatUtil.DefaultUserColor;
		#endregion

		#region Constructor
		public ChatUser(string nickname, bool isAdmin)
		{
			Nickname = nickname;
			IsAdmin = isAdmin;
		}
		#endregion

		#region Properties
		public bool IsAnonymous {
			get { return ChatUtil.IsAnonymous(Nickname); }
		}
		#endregion

		public override bool Equals(object obj)
		{
			ChatUser other = obj as ChatUser;
			return other != null && other.Nickname == Nickname;
		}

		public override int GetHashCode()
		{
			return Nickname == null ? 0 : Nickname.GetHashCode();
		}

		public override string ToString()
		{
			return Nickname;
		}

		private class AdminNameComparer : IComparer<ChatUser>
		{
			public int Compare(ChatUser a, ChatUser b)
			{
				if (a.IsAdmin != b.IsAdmin) {
					return a.IsAdmin ? -1 : 1;
				}
				return string.Compare(a.Nickname, b.Nickname, StringComparison.OrdinalIgnoreCase);
			}
		}
	}
}
