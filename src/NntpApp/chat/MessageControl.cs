using System.Drawing;

namespace NntpApp.chat
{
	/// <summary>
	/// The message list of the chat and of the comments: the chat message control with the
	/// application's background. The list tiles the chat background picture; setting the picture
	/// to null gives a plain white list.
	/// </summary>
	public class MessageControl : NntpApp.nntp.chat.ChatMessageControl
	{
		#region variables
		private Image messageListBackgroundImage = (Image)Images.BackgroundChat;
		#endregion

		#region properties
		public Image MessageListBackgroundImage
		{
			get { return messageListBackgroundImage; }
			set
			{
				messageListBackgroundImage = value;
				WhiteBackground = value == null;
				Invalidate(true);
			}
		}
		#endregion
	}
}
