/*
 * Base class for playable native handles. Its playback, position, volume and fade methods forward
 * to the static Bass wrapper with this object as the handle, so failures surface as BassException.
 * Position and length are read from the native side and turned into a TimeSpan through
 * ChannelBytesToSeconds. Freeing goes through Free, which subclasses complete in _Free.
 */
using System;

namespace NntpApp.util.bass
{
	public abstract class BassChannel : BassHandle, IDisposable
	{
		private bool disposed;

		public BassChannel(int handle)
			: base(handle)
		{
			this.disposed = false;
		}

		public void Play()
		{
			Bass.ChannelPlay(this);
		}

		public void Stop()
		{
			Bass.ChannelStop(this);
		}

		public void Pause()
		{
			Bass.ChannelPause(this);
		}

		public void Free()
		{
			// The lock and the flag make _Free run at most once, whether it is reached from Free,
			// Dispose or the finalizer. The flag is set before freeing, so a free that fails is
			// not retried.
			lock (this)
			{
				if (this.disposed)
				{
					return;
				}

				this.disposed = true;
			}

			// Exceptions from _Free are discarded, so neither Dispose nor the finalizer passes
			// them on.
			try
			{
				this._Free();
			}
			catch
			{}
		}

		protected abstract void _Free();

		public void SetPosition(TimeSpan position)
		{
			// For example, a 90-second TimeSpan is sent as 90.0, and the native side returns the
			// matching offset.
			long pos = Bass.ChannelSecondsToBytes(this, position.TotalSeconds);
			Bass.ChannelSetPosition(this, pos);
		}

		public TimeSpan GetPosition()
		{
			long pos = Bass.ChannelGetPosition(this);
			return TimeSpan.FromSeconds(Bass.ChannelBytesToSeconds(this, pos));
		}

		public TimeSpan GetLength()
		{
			long len = Bass.ChannelGetLength(this);
			return TimeSpan.FromSeconds(Bass.ChannelBytesToSeconds(this, len));
		}

		public BassActive IsActive()
		{
			return Bass.ChannelIsActive(this);
		}

		public void FadeOut(TimeSpan time)
		{
			Bass.ChannelSlideAttribute(this, BassAttribute.Volume, 0.0f, time);
		}

		public void FadeIn(TimeSpan time, float volume)
		{
			Bass.ChannelSlideAttribute(this, BassAttribute.Volume, volume, time);
		}

		public void SetVolume(float volume)
		{
			Bass.ChannelSetVolume(this, volume);
		}

		public float GetVolume()
		{
			return Bass.ChannelGetVolume(this);
		}

		public void Dispose()
		{
			this.Free();
		}

		~BassChannel()
		{
			this.Dispose();
		}
	}
}
