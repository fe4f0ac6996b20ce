/*
 * Runs the slideshow on a background thread. It sleeps on the form's monitor until needUpdate_ and
 * autoSlideshow_ are both set, waits out the rest of the configured interval measured from
 * dtCurrentTime_, clears needUpdate_ and posts to the UI thread either the next-image step or, at
 * the end of the list, stopping the slideshow and leaving full screen. cancel sets a flag and
 * pulses the monitor, and the loop returns at its next check.
 */
using System;
using System.Threading;

namespace NntpApp.forms
{
    partial class ImageViewerWindows
    {
            /// <summary>
            /// Created by the first slideshow start and reused for later ones.
            /// </summary>
            private SlideshowThread slideshowThread_ = null;

            class SlideshowThread
            {
                private ImageViewerWindows outer_;
                private volatile bool canceled_ = false;

                /// <summary>
                /// The thread starts inside the constructor, so it runs as soon as the object
                /// exists.
                /// </summary>
                public SlideshowThread(ImageViewerWindows o)
                {
                    outer_ = o;
                    NntpApp.util.ThreadUtil.StartThread("ImageViewer.SlideshowThread",
                        new ThreadStart(this.runThread));
                }

                /// <summary>
                /// Pulses so a thread blocked in Monitor.Wait sees the flag at once.
                /// </summary>
                public void cancel()
                {
                    lock (outer_)
                    {
                        canceled_ = true;
                        Monitor.PulseAll(outer_);
                    }
                }

                private void runThread()
                {
                    try
                    {
                        while (true)
                        {
                            bool doUpdate = false;
                            lock (outer_)
                            {
                                if (canceled_)
                                {
                                    return;
                                }
                                else if (!outer_.needUpdate_
                                    || !outer_.autoSlideshow_)
                                {
                                    // Wait releases the lock, so the UI thread can change the
                                    // shared flags while this thread sleeps.
                                    Monitor.Wait(outer_);
                                    continue;
                                }

                                // E.g. a 5000 ms wait time with 1200 ms elapsed leaves 3800 ms to
                                // wait, ended early by a pulse; 50 ms or less is not waited.
                                if (outer_.dtCurrentTime_ != DateTime.MinValue)
                                {
                                    int diff = (int)(DateTime.Now
                                        - outer_.dtCurrentTime_).TotalMilliseconds;
                                    diff = NntpApp.nntp.AppConfig.Instance.GetSlideshowWaitTime()
                                        - diff;
                                    if (diff > 50)
                                    {
                                        Monitor.Wait(outer_, diff);
                                    }
                                }

                                // The wait released the lock, so a stop or cancel may have
                                // happened meanwhile; the loop then starts over.
                                if (!outer_.needUpdate_
                                    || canceled_)
                                {
                                    continue;
                                }

                                doUpdate = (!canceled_) && outer_.needUpdate_
                                    && outer_.autoSlideshow_;
                                if (doUpdate)
                                {
                                    outer_.needUpdate_ = false;
                                }
                            }

                            // Runs outside the lock; BeginInvoke queues the step on the main
                            // form's thread without waiting for it.
                            if (doUpdate)
                            {
                                if (outer_.ImageList.IsNext())
                                {
                                    try
                                    {
                                        ZalraDor.forms.ZalraDorForm.Instance.BeginInvoke(
                                            new ThreadStart(outer_.toolItemAutoNext));
                                    }
                                    catch { }
                                }
                                else
                                {
                                    // At the end of the list the slideshow stops and full screen
                                    // is left, as two separate UI calls.
                                    try
                                    {
                                        ZalraDor.forms.ZalraDorForm.Instance.BeginInvoke(
                                            new ThreadStart(outer_.stopSlideShowIfEnabled));
                                    }
                                    catch { }
                                    try
                                    {
                                        ZalraDor.forms.ZalraDorForm.Instance.BeginInvoke(
                                            new ThreadStart(outer_.delayedUnFullScreen));
                                    }
                                    catch { }
                                }
                            }
                        }
                    }
                    catch (Exception x)
                    {
                        // Any exception ends the thread after being logged.
                        NntpApp.nntp.AppLog.Log("ImageViewer/SlideshowThread",
                            x);
                    }
                }
            }
    }
}
