using System;

namespace NntpApp.nntp.chat
{
	public class ChatUser
	{
	}
}
