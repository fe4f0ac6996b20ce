/*
 * Keeps one shared set of chat nicknames to ignore, guarded by a lock on the instance. Null names
 * are never stored or matched, and the user's own nickname is never added.
 */
using System;
using NntpApp.util;

namespace NntpApp.nntp.chat {
	public class ChatIgnoreUser {
		public static ChatIgnoreUser Instance = new ChatIgnoreUser();
		private Set<string> ignoredUserNameSet;
		private ChatIgnoreUser() {
			ignoredUserNameSet = new Set<string>();
		}

		public void IgnoreUser(string user) {
			if(user == null) {
				return;
			}
			if(user == ChatUtil.GetNickname()) {
				return;
			}
			lock(this) {
				this.ignoredUserNameSet.Add(user);
			}
		}
		public bool IsIgnored(string user) {
			if(user == null) {
				return false;
			}
			lock(this) {
				return this.ignoredUserNameSet.Contains(user);
			}
		}
	}
}
