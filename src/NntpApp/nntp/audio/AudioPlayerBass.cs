/*
 * Plays audio through BASS stream wrappers as the back end of AudioPlayer. DoPlay opens a local
 * file when the audio object has one; otherwise it starts the web server and opens a streaming URL
 * for the article. It then registers the stream with the shared BassController and fades it in.
 * Pause and stop fade the sound out before halting it, and stop also disposes and unregisters the
 * stream and clears the field. The seek, volume and status methods all work on that field, and
 * status polling reports position, length and, while streaming, the fraction downloaded.
 */
using System;
using System.Threading;
using NntpApp.nntp.video;
using NntpApp.util;
using NntpApp.util.bass;

namespace NntpApp.nntp.audio
{
    public class AudioPlayerBass : AudioPlayer
    {
        /// <summary>
        /// The one open stream: null when nothing is loaded, set in DoPlay and cleared in DoStop.
        /// </summary>
        private BassStream stream;


        public AudioPlayerBass()
        {
        }


        //#################################################################
        // methods for AudioPlayerWindows

        protected override void DoSeek(double relPosition)
        {
            try
            {
                lock (this)
                {
                    if (stream != null)
                    {
                        // Seeks to a fraction of the total length: relPosition 0.25 on a 200 s
                        // track moves to 50 s.
                        TimeSpan position = TimeSpan.FromSeconds(stream.GetLength().TotalSeconds * relPosition);
                        stream.SetPosition(position);
                    }
                }
            }
            catch
            {
            }
        }


        protected override void DoPause()
        {
            // The fade and the wait run on a separate thread so the caller returns at once; the
            // stream is paused only after FadeOutTimePause has passed.
            Thread thread = new Thread(
                delegate()
                {
                    try
                    {
                        if (stream != null)
                        {
                            stream.FadeOut(FadeOutTimePause);
                            Thread.Sleep(FadeOutTimePause);

                            stream.Pause();
                        }
                    }
                    catch
                    {
                    }
                });
            thread.Start();
        }


        protected override void DoPlay(AudioPlayerObject audio)
        {
            try
            {
                // The streaming flag and status are updated, and the mode-changed event fired,
                // before any stream exists; the flag is read again once a stream is open.
                this.isStreaming = this.currentAudio.IsStreaming();
                this.UpdateStatus();
                AppEvents.FireAudioPlayerModeChanged(this.currentAudio);

                // BASS is initialised before any stream is created.
                BassController.Instance.Init();

                string file = audio.GetFile();
                if (file != null)
                {
                    // A local file is preferred; if CreateFile yields null, the code falls through
                    // to streaming.
                    stream = BassStream.CreateFile(file);
                }

                if (this.stream == null)
                {
                    Article article = audio.GetArticle();
                    if (article != null)
                    {
                        // Streaming needs the web server's port; the article is served on the
                        // audio command path with no thread data and no article list.
                        var port = StartWebserver();
                        var url = FileStreamServlet.Instance.CreateURL(article, article.GetNewsgroup(null), null, null, port, Commands.HTTP_PATH_COMMAND_AUDIO, null);

                        this.stream = BassStream.CreateURL(url);
                    }
                }

                // Neither a file nor an article produced a stream, so nothing is played.
                if (stream == null)
                {
                    return;
                }
                this.isStreaming = this.currentAudio.IsStreaming();
                // The stream is registered with the controller so that DoStop can remove it again.
                BassController.Instance.AddChannel(stream);

                FadedPlay(AudioPlayer.FadeInTimeStart);
            }
            catch (Exception ex)
            {
                AppLog.Log(ex);
            }
        }


        protected override void DoStop(bool sendStatusEvents)
        {
            try
            {
                if (this.stream != null)
                {
                    // The fade-out starts here, but the wait below runs on the calling thread, so
                    // this call blocks for FadeOutTimeStop even when no stream is loaded.
                    this.stream.FadeOut(FadeOutTimeStop);
                }
                Thread.Sleep(FadeOutTimeStop);
            }
            catch
            {
            }


            // Stop, dispose and unregister each have their own try, so one failing still lets the
            // others run; the field is cleared at the end in every case.
            try
            {
                this.stream.Stop();
            }
            catch
            {
            }
            try
            {
                this.stream.Dispose();
            }
            catch
            {
            }
            try
            {
                BassController.Instance.RemoveChannel(stream);
            }
            catch
            {
            }
            this.stream = null;
        }


        protected void FadedPlay(TimeSpan duration)
        {
            // Playback starts silent and ramps up to the player's Volume on a background thread,
            // so this call returns at once.
            this.stream.SetVolume(0);
            this.stream.Play();

            Thread thread = new Thread(
                delegate()
                {
                    this.stream.FadeIn(duration, (float)this.Volume);
                });
            thread.Start();
        }

        protected override void DoContinue()
        {
            this.FadedPlay(FadeInTimePause);
        }

        protected override void DoSetVolume(double volume)
        {
            // Requires a loaded stream; the value is passed straight to it as a float.
            this.stream.SetVolume((float)volume);
        }

        protected override void DoGetUpdateStatus(AudioPlayerInfo info)
        {
            // Queried only once BASS is initialised and a stream is loaded; each value is read in
            // its own try, so one failure leaves the others set.
            if (BassController.Instance.IsInitialized && this.stream != null)
            {
                try
                {
                    info.Position = this.stream.GetPosition();
                }
                catch
                {
                }
                try
                {
                    info.Length = this.stream.GetLength();
                }
                catch
                {
                }

                if (this.isStreaming)
                {
                    try
                    {
                        long total = stream.GetFilePosition(BassFilePos.End);
                        long downloaded = stream.GetFilePosition(BassFilePos.Download);
                        if (total > 0)
                        {
                            // The ratio is clamped to 0..1; for example, 3 MB downloaded of 12 MB
                            // total gives 0.25. A total of zero or less leaves DownloadedRatio
                            // unchanged.
                            info.DownloadedRatio = Math.Max(0, Math.Min(1, (double)downloaded / (double)total));
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

    }
}
