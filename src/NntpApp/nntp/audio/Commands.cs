using System;

namespace NntpApp.nntp.audio
{
	/// <summary>
	/// Names the audio parts use: the play/pause column of the tables, and the path that ends the
	/// address of a post streamed to the audio player (FileStreamServlet.CreateURL).
	/// </summary>
	public static class Commands
	{
		public const string COL_AUDIO_CONTROL = "audiocontrol";
		public const string HTTP_PATH_COMMAND_AUDIO = "/audio";
	}
}
