/*
 * Provides an AudioPlayer whose overridden hooks (stop, play, pause, continue, volume, seek and
 * status) have empty bodies, so these operations have no effect here.
 */
namespace NntpApp.nntp.audio
{
	public class AudioPlayerEmpty : AudioPlayer
	{
		public AudioPlayerEmpty()
		{
		}
		

		protected override void DoStop(bool sendStatusEvents)
		{
		}

		protected override void DoPlay(AudioPlayerObject audio)
		{
		}

		protected override void DoPause()
		{
		}

		protected override void DoContinue()
		{
		}

		protected override void DoSetVolume(double volume)
		{
		}

		protected override void DoSeek(double position)
		{
		}

		/// <summary>
		/// Leaves info unchanged, so its fields keep whatever values the caller set.
		/// </summary>
		protected override void DoGetUpdateStatus(AudioPlayerInfo info)
		{
		}
	}
}
