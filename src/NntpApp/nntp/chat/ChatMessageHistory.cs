using System;
using System.Collections.Generic;

namespace NntpApp.nntp.chat
{
	/// <summary>
	/// The last chat messages received in this session, oldest first.
	/// </summary>
	public class ChatMessageHistory
	{
		#region Fields
		public const int MaxMessages = 1000;
		public static readonly ChatMessageHistory Instance = new ChatMessageHistory();

		private List<ChatMessage> messages = new List<ChatMessage>();
		#endregion

		private ChatMessageHistory() {}

		/// <summary>
		/// Keeps the message; past MaxMessages the oldest is dropped.
		/// </summary>
		public void AddMessage(ChatMessage message)
		{
			lock (messages) {
				messages.Add(message);
				if (messages.Count > MaxMessages) {
					messages.RemoveAt(0);
				}
			}
		}

		public List<ChatMessage> GetAllMessages()
		{
			lock (messages) {
				return new List<ChatMessage>(messages);
			}
		}

		/// <summary>
		/// The messages the user wrote, oldest first.
		/// </summary>
		public List<ChatMessage> GetMessagesForUser(string user)
		{
			List<ChatMessage> list = new List<ChatMessage>();
			lock (messages) {
				foreach (ChatMessage m in messages) {
					if (m.User == user) {
						list.Add(m);
					}
				}
			}
			return list;
		}
	}
}
