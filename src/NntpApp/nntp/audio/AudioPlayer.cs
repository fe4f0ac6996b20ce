/*
 * Provides one shared audio player whose concrete subclass does the actual playback through the
 * Do* hooks, along with the playable items it accepts: articles, local files and Garnefen entries.
 * Play decides whether to resume, restart or replace the current item. A stop runs on its own
 * worker thread, and a following start joins that thread before it is posted to the main thread.
 * While playing, a timer posts an AudioPlayerInfo snapshot to the main thread every 300 ms. Each
 * item can lazily find its previous and next audio neighbour in the list it was created with.
 */
using System;
using System.Threading;
using NntpApp.util;
using NntpApp.nntp.server;
using NntpApp.nntp.video;

namespace NntpApp.nntp.audio
{
	public abstract class AudioPlayer
	{
		/// <summary>
		/// Set by the constructor; creating a second player throws, so this holds the only
		/// instance.
		/// </summary>
		protected	static						AudioPlayer					instance			= null;
		protected	Thread						thread;
		protected									AudioPlayerObject		currentAudio;
		protected									Mode								mode;
		protected									bool								isStreaming			= true;
		/// <summary>
		/// Volatile because the status timer thread reads it while main-thread code writes it.
		/// </summary>
		protected volatile				bool								sendStatusEvents	= true;
		/// <summary>
		/// True from the start of Stop(bool) until its worker thread finishes; Play uses it to wait
		/// for a stop that is still running.
		/// </summary>
		protected									bool								stopping			= false;
		protected static readonly	TimeSpan		FadeInTimeStart		= TimeSpan.FromSeconds(0.1);
		protected static readonly	TimeSpan		FadeOutTimePause	= TimeSpan.FromSeconds(0.4);
		protected static readonly	TimeSpan		FadeInTimePause		= TimeSpan.FromSeconds(0.4);
		public	static readonly			TimeSpan		FadeOutTimeStop		= TimeSpan.FromSeconds(0.75);
		/// <summary>
		/// Kept within 0.0 to 1.0 by the Volume setter; the constructor's 0.3 is stored without
		/// calling DoSetVolume.
		/// </summary>
		private										double							volume				= 0.0;
		/// <summary>
		/// Created by Timer(callback) with no due time, so it stays idle until Play sets a 300 ms
		/// period.
		/// </summary>
		private										Timer								statusTimer			= null;

		protected enum Mode { Play, Pause, Stop }

		protected abstract void DoPlay(AudioPlayerObject audio);
		protected abstract void DoPause();
		protected abstract void DoContinue();
		protected abstract void DoSetVolume(double volume);
		protected abstract void DoSeek(double position);
		protected abstract void DoGetUpdateStatus(AudioPlayerInfo info);


		/// <summary>
		/// Fields are reset before the singleton check, and instance is registered before the timer
		/// is created.
		/// </summary>
		public AudioPlayer()
		{
			this.thread = null;
			this.currentAudio = null;
			this.isStreaming = true;
			this.sendStatusEvents = true;
			this.stopping = false;
			this.volume = 0.0;
			this.statusTimer = null;

			if(instance != null)
				throw new Exception("AudioPlayer can only be instantiated once.");
			instance = this;

			this.volume = 0.3;
			this.statusTimer = new Timer(StatusTimerTick);
			SetMode(Mode.Stop);
		}

		public static AudioPlayer Instance
		{
			get { return instance; }
		}

		protected void SetMode(Mode mode)
		{
			this.mode = mode;
		}


		/// <summary>
		/// Tries to start the video server up to three times and returns its port whether or not a
		/// start succeeded.
		/// </summary>
		protected int StartWebserver()
		{
			for(int i=0; i<3; i++)
				if(VideoServer.Instance.Start())
					break;
			return VideoServer.Instance.GetPort();
		}


		//is called from other threads, not from main thread
		public void Play(AudioPlayerObject audio)
		{
			lock(this)
			{
				if(audio == null)
				{
					Stop(true);
				}
				else
				{
					Thread ownStopThread = null;
					// If the new item does not cover the current one, or covers it but is not
					// exactly the paused item, the current item is stopped and the new one starts
					// after that stop thread ends; an exact paused match is only resumed.
					if(currentAudio != null)
					{
						if(!audio.Contains(currentAudio))			ownStopThread = Stop(false);
						else if(IsPaused(audio, true))				{ Continue(); return; }
						else										ownStopThread = Stop(false);
					}
					else if(stopping)
					{
						// A stop is still clearing state with no current item, so its thread is
						// joined before the new item starts.
						ownStopThread = this.thread;
					}

					// Runs on the main thread. currentAudio is set before DoPlay, the timer's due
					// time of 0 sends a status at once, and the mode becomes Play last.
					ThreadStart playnext = delegate
					{
						AppLog.Trace("AudioPlayer", "Start play");

						currentAudio = audio;
						sendStatusEvents = true;
						DoPlay(audio);
						statusTimer.Change(0, 300); //send every 300ms status updates
						SetMode(Mode.Play);
					};

					// Joining on a separate thread lets Play return at once, and the stop's
					// clearing of currentAudio and the timer finishes before playnext sets them
					// again.
					if(ownStopThread != null)
					{
						Thread t = new Thread(delegate()
						{
							AppLog.Trace("AudioPlayer", "Start play thread");

							ownStopThread.Join();
							PlatformSpecific.Instance.ExecuteInMainThreadWait(playnext);
						});
						t.Start();
					}
					else
					{
						// With nothing to stop, the start runs synchronously on the main thread
						// while the lock is still held.
						PlatformSpecific.Instance.ExecuteInMainThreadWait(playnext);
					}
				}
			}
		}


		public void Stop()
		{
			Stop(true);
		}


		//call from MAIN thread
		protected virtual Thread Stop(bool sendStatusEvents)
		{
			// A second stop while one is already running returns the running stop thread, which
			// may be null, so callers that join the returned thread must allow for that.
			if(stopping) return this.thread;

			lock(this)
			{
				stopping = true;
				// On the worker, DoStop is skipped while the app is closing. Changing the timer to
				// (0, Infinite) fires one last tick now, which reports Stop, and then no more.
				Thread thread = new Thread(delegate()
				{
					try
					{
						if(! AppEvents.ClosingApp)
							DoStop(sendStatusEvents);
						SetMode(Mode.Stop);
						currentAudio = null;
						statusTimer.Change(0, System.Threading.Timeout.Infinite);
					}
					finally
					{
						// Reset in finally so that a throwing DoStop cannot block later stops and
						// plays.
						stopping = false;
					}
				});
				// Stored before Start, so a concurrent second stop gets this thread back to join.
				this.thread = thread;
				thread.Start();
				return thread;
			}
		}


		protected virtual void DoStop(bool sendStatusEvents)
		{

		}

		public void Stop(AudioPlayerObject audio)
		{
			lock(this)
			{
				// Stops only when the given item covers what is playing; for example, a list item
				// for another track does nothing.
				if(audio != null && currentAudio != null && audio.Contains(currentAudio))
					Stop();
			}
		}



		//call from MAIN thread
		public void Pause()
		{
			lock(this)
			{
				// Only moves from Play to Pause; calls while stopped or already paused do nothing.
				if(this.mode == Mode.Play)
				{
					DoPause();
					SetMode(Mode.Pause);
				}
			}
		}


		//call from MAIN thread
		public void Continue()
		{
			lock(this)
			{
				// Any mode other than Play, including Stop, calls DoContinue and marks the mode as
				// Play.
				if(this.mode != Mode.Play)
				{
					DoContinue();
					SetMode(Mode.Play);
				}
			}
		}


		//call from MAIN thread
		public bool PlayOrPause(AudioPlayerObject audio)
		{
			lock(this)
			{
				// Uses a non-exact match, so an item that covers the current one pauses it.
				// Returns false after pausing and true after Play resumes or starts.
				if(IsPlaying(audio, false))
				{
					Pause();
					return false;
				}
				else
				{
					Play(audio);
					return true;
				}
			}
		}


		//call from ANY thread
		public bool IsPlaying(AudioPlayerObject audio, bool exactMatch)
		{
			// Without exactMatch, audio only has to cover currentAudio; with it, each must cover
			// the other.
			return audio != null &&
						 currentAudio != null &&
						 audio != null && currentAudio != null && audio.Contains(currentAudio) &&
						 IsPlaying() && (! exactMatch || currentAudio.Contains(audio));
		}


		//call from MAIN thread
		public double Volume
		{
			get
			{
				return volume;
			}
			set
			{
				// Clamped before being passed on: 1.4 becomes 1.0 and -0.2 becomes 0.0.
				volume = Math.Min(1.0, Math.Max(0.0, value));
				DoSetVolume(volume);
			}
		}


		//call from ANY thread
		public bool IsPaused(AudioPlayerObject audio, bool exactMatch)
		{
			return audio != null &&
						 currentAudio != null &&
						 audio != null && currentAudio != null && audio.Contains(currentAudio) &&
						 IsPaused() && (! exactMatch || currentAudio.Contains(audio));
		}


		//call from ANY thread
		public bool IsPaused()
		{
			return mode == Mode.Pause;
		}


		//call from ANY thread
		public bool IsPlaying()
		{
			return mode == Mode.Play;
		}


		//call from MAIN thread
		public void Seek(double position)
		{
			// The position goes unchanged to the subclass, with no lock and no mode check.
			DoSeek(position);
		}


		//call from MAIN thread
		public void Exit()
		{
			// Only a playing player is stopped and waited for; a paused one is left as it is.
			if(IsPlaying())
			{
				Thread thread = Stop(false);
				if(thread != null)
					thread.Join();
			}
		}


		//call from STATUS timer thread
		protected void StatusTimerTick(Object state)
		{
			UpdateStatus();
		}


		//call from work or STATUS timer thread
		protected void UpdateStatus()
		{
			// The snapshot is built on the calling thread; DoGetUpdateStatus fills in the rest on
			// the main thread before the event is raised.
			if(sendStatusEvents)
			{
				AudioPlayerInfo info = new AudioPlayerInfo();
				info.Audio = currentAudio;
				info.IsPlaying = mode == Mode.Play;
				info.IsPaused = mode == Mode.Pause;
				info.IsStopped = mode == Mode.Stop;
				// Only 0 or 1, depending on the isStreaming flag.
				info.DownloadedRatio = isStreaming ? 0 : 1;

				PlatformSpecific.Instance.ExecuteInMainThreadNoWait(delegate
				{
					DoGetUpdateStatus(info);
					AppEvents.FireAudioPlayerStatusChanged(info);
				});
			}
		}

	}


	/// <summary>
	/// Status snapshot. Length and Position keep their default values unless DoGetUpdateStatus sets
	/// them.
	/// </summary>
	public class AudioPlayerInfo
	{
		public	AudioPlayerObject		Audio;
		public	bool								IsPlaying			= false;
		public	bool								IsPaused			= false;
		public	bool								IsStopped			= false;
		public	double							DownloadedRatio		= 1;
		public	TimeSpan						Length;
		public	TimeSpan						Position;
	}


	/// <summary>
	/// A playable item. Contains defines which items count as the same playback, and previous/next
	/// are computed once until ResetPreviousNext.
	/// </summary>
	public abstract class AudioPlayerObject
	{
		private		bool						previousNextInited = false;
		protected	AudioPlayerObject			previous = null;
		protected	AudioPlayerObject			next = null;


		public abstract bool Contains(AudioPlayerObject other);
		public abstract string GetFile();
		public abstract Article GetArticle();
		public abstract string GetTitle();
		public abstract bool IsStreaming();
		protected abstract void InitPreviousNext();


		public static AudioPlayerObject FromArticle(Article article)
		{
			return FromArticle(article, null);
		}

		public static AudioPlayerObject FromArticle(Article article, System.Collections.Generic.List<Article> allArticles)
		{
			// Each factory returns null for null input, and Play(null) then stops playback.
			return (article == null) ? null : new AudioPlayerObjectArticle(article, allArticles);
		}


		public static AudioPlayerObject FromFile(string file)
		{
			return FromFile(file, null);
		}

		public static AudioPlayerObject FromFile(string file, System.Collections.Generic.List<string> allFiles)
		{
			return (file == null) ? null : new AudioPlayerObjectFile(file, allFiles);
		}


		public static AudioPlayerObject FromGarnefen(Garnefen garnefen)
		{
			return FromGarnefen(garnefen, null);
		}

		public static AudioPlayerObject FromGarnefen(Garnefen garnefen, System.Collections.Generic.List<Article> articles)
		{
			return (garnefen == null) ? null : new AudioPlayerObjectGarnefen(garnefen, articles);
		}



		public AudioPlayerObject GetPrevious()
		{
			InitPreviousNextIfNeeded();
			return previous;
		}


		public AudioPlayerObject GetNext()
		{
			InitPreviousNextIfNeeded();
			return next;
		}


		/// <summary>
		/// The first call to GetPrevious or GetNext computes both neighbours; later calls return
		/// the cached values.
		/// </summary>
		private void InitPreviousNextIfNeeded()
		{
			if(! previousNextInited)
			{
				InitPreviousNext();
				previousNextInited = true;
			}
		}


		protected void ResetPreviousNext()
		{
			previousNextInited = false;
		}


	}



	public class AudioPlayerObjectArticle : AudioPlayerObject
	{
		private Article		article;
		private	System.Collections.Generic.List<Article> allArticles;
		private bool		isStreaming;


		public AudioPlayerObjectArticle(Article article, System.Collections.Generic.List<Article> allArticles)
		{
			this.article = article;
			this.allArticles = allArticles;
			// Fixed at construction, so a download that appears later does not change it.
			this.isStreaming = (article.DownloadFile == null);
		}


		/// <summary>
		/// Articles match by MessageID. Files match only when this article has a download file,
		/// compared case-insensitively. A Garnefen item matches only if already loaded, so the
		/// check never starts a load.
		/// </summary>
		public override bool Contains(AudioPlayerObject other)
		{
			if(other is AudioPlayerObjectArticle)
			{
				Article otherArticle = other.GetArticle();
				return otherArticle != null && article.MessageID == otherArticle.MessageID;
			}
			if(other is AudioPlayerObjectFile)
			{
				string myDownloadFile = article.DownloadFile;
				if(myDownloadFile != null)
				{
					string otherDownloadFile = other.GetFile();
					return otherDownloadFile != null && string.Compare(myDownloadFile, otherDownloadFile, true) == 0;
				}
			}
			else if(other is AudioPlayerObjectGarnefen)
			{
				AudioPlayerObjectGarnefen garnefenAudioObject = (AudioPlayerObjectGarnefen)other;
				if(garnefenAudioObject.IsGarnefenLoaded())
				{
					Article otherArticle = other.GetArticle();
					return otherArticle != null && article.MessageID == otherArticle.MessageID;
				}
			}
			return false;
		}


		public override string GetFile()
		{
			return this.article.DownloadFile;
		}


		public override Article GetArticle()
		{
			return article;
		}


		public override string GetTitle()
		{
			return article.Subject;
		}


		public override bool IsStreaming()
		{
			return isStreaming;
		}


		protected override void InitPreviousNext()
		{
			// Scans outward from this article for the nearest audio article on each side.
			// Neighbours share the same list, so the chain continues; if the article is absent,
			// both neighbours stay null.
			if(allArticles != null)
			{
				int i = allArticles.IndexOf(article);
				if(i != -1)
				{
					for(int j = i-1; j >= 0; j--)
					{
						if(AudioPlayerUtil.IsAudioFile(allArticles[j]))
						{
							this.previous = AudioPlayerObject.FromArticle(allArticles[j], allArticles);
							break;
						}
					}
					for(int j = i+1; j < allArticles.Count; j++)
					{
						if(AudioPlayerUtil.IsAudioFile(allArticles[j]))
						{
							this.next = AudioPlayerObject.FromArticle(allArticles[j], allArticles);
							break;
						}
					}
				}
			}
		}


	}



	public class AudioPlayerObjectFile : AudioPlayerObject
	{
		private string						file;
		private	System.Collections.Generic.List<string> filenames;


		public AudioPlayerObjectFile(string file, System.Collections.Generic.List<string> allFiles)
		{
			this.file = file;
			this.filenames = allFiles;
		}

		public override bool Contains(AudioPlayerObject other)
		{
			if(other is AudioPlayerObjectFile)
			{
				AudioPlayerObjectFile otherAudioObject = (AudioPlayerObjectFile)other;
				// Case-insensitive, so "A.MP3" equals "a.mp3".
				return string.Compare(this.file, otherAudioObject.file, true) == 0;
			}
			if(other is AudioPlayerObjectArticle)
			{
				string otherFile = other.GetFile();
				return otherFile != null && string.Compare(otherFile, file, true) == 0;
			}
			return false;
		}


		public override string GetFile()
		{
			return file;
		}


		public override Article GetArticle()
		{
			return null;
		}


		public override string GetTitle()
		{
			return System.IO.Path.GetFileNameWithoutExtension(file);
		}


		public override bool IsStreaming()
		{
			return false;
		}


		protected override void InitPreviousNext()
		{
			if(filenames != null)
			{
				// List IndexOf uses case-sensitive equality, unlike Contains, so a path that
				// differs only in case finds no neighbours.
				int i = filenames.IndexOf(file);
				if(i != -1)
				{
					for(int j = i-1; j >= 0; j--)
					{
						if(AudioPlayerUtil.IsAudioFile(filenames[j]))
						{
							this.previous = AudioPlayerObject.FromFile(filenames[j], filenames);
							break;
						}
					}
					for(int j = i+1; j < filenames.Count; j++)
					{
						if(AudioPlayerUtil.IsAudioFile(filenames[j]))
						{
							this.next = AudioPlayerObject.FromFile(filenames[j], filenames);
							break;
						}
					}
				}
			}
		}

	}




	public class AudioPlayerObjectGarnefen : AudioPlayerObject
	{
		private Garnefen					garnefen;
		private System.Collections.Generic.List<Article> foundFiles;
		private Article						foundArticle;
		private string						foundDownloadFile;
		private bool						garnefenLoaded = false;
		

		public AudioPlayerObjectGarnefen(Garnefen garnefen, System.Collections.Generic.List<Article> articles)
		{
			this.garnefen = garnefen;
			this.foundFiles = articles;
			if (articles != null)
				SetArticles(articles);
		}


		/// <summary>
		/// Another Garnefen item matches through Equals. An article matches when it is a
		/// ServerArticle whose ThreadID equals a positive GarnefenID; no load is triggered.
		/// </summary>
		public override bool Contains(AudioPlayerObject other)
		{
			if(other is AudioPlayerObjectGarnefen)
			{
				return this.garnefen.Equals(((AudioPlayerObjectGarnefen)other).garnefen);
			}
			if((other is AudioPlayerObjectArticle) && garnefen.GarnefenID > 0)
			{
				ServerArticle thisArticle = other.GetArticle() as ServerArticle;
				return thisArticle != null && thisArticle.ThreadID == garnefen.GarnefenID;
			}
			return false;
		}

		public bool IsGarnefenLoaded()
		{
			return this.garnefenLoaded;
		}


		public override string GetFile()
		{
			LoadGarnefenIfNotAlready();
			return foundDownloadFile;
		}


		public override Article GetArticle()
		{
			LoadGarnefenIfNotAlready();
			return foundArticle;
		}


		public override string GetTitle()
		{
			// Shows the Garnefen title until a load has found an article.
			return (foundArticle != null) ? foundArticle.Subject : garnefen.Title;
		}


		public override bool IsStreaming()
		{
			// Also true before loading, because foundDownloadFile is still null.
			return foundDownloadFile == null;
		}


		private void SetArticles(System.Collections.Generic.List<Article> articles)
		{
			if(articles != null)
			{
				// Sorts a copy, so the caller's list keeps its order. The first audio article
				// whose download file is missing or is itself audio is chosen.
				this.foundFiles = new System.Collections.Generic.List<Article>(articles);
				Article.SortBySubject(this.foundFiles);

				foreach(Article article in foundFiles)
				{
					if(AudioPlayerUtil.IsAudioFile(article))
					{
						string downloadFile = article.DownloadFile;
						if(downloadFile == null || AudioPlayerUtil.IsAudioFile(downloadFile))
						{
							foundArticle = article;
							foundDownloadFile = downloadFile;
							break;
						}
					}
				}
			}
			else
			{
				this.foundFiles = null;
			}

			// Marks the item as loaded even for a null list, and drops any cached neighbours.
			ResetPreviousNext();
			this.garnefenLoaded = true;
		}


		private void LoadGarnefenIfNotAlready()
		{
			AppLog.Trace("AudioPlayerObjectGarnefen", "LoadGarnefenIfNotAlready");

			// Fetches files over RpcClient only for a positive ID. A failure is logged and
			// SetArticles(null) still marks the item as loaded, so it is never fetched again.
			if(! garnefenLoaded)
			{
				System.Collections.Generic.List<Article> articles = null;
				if(garnefen.GarnefenID > 0)
				{
					try
					{
						using(RpcClient client = RpcClient.Search())
						{
							AppLog.Trace("AudioPlayerObjectGarnefen", "LoadGarnefenIfNotAlready using pipe read");
							Garnefen loadedGarnefen;
							articles = client.GetThreadFiles(this.garnefen.GarnefenID, out loadedGarnefen);
							AppLog.Trace("AudioPlayerObjectGarnefen", "LoadGarnefenIfNotAlready using pipe read finished");
						}
					}
					catch(Exception ex)
					{
						AppLog.Log(ex);
					}
				}
				SetArticles(articles);
			}
		}


		protected override void InitPreviousNext()
		{
			// Neighbours come from the subject-sorted copy and are built as article items.
			if(foundFiles != null && foundArticle != null)
			{
				int i = foundFiles.IndexOf(foundArticle);
				if(i != -1)
				{
					for(int j = i-1; j >= 0; j--)
					{
						if(AudioPlayerUtil.IsAudioFile(foundFiles[j]))
						{
							this.previous = AudioPlayerObject.FromArticle(foundFiles[j], foundFiles);
							break;
						}
					}
					for(int j = i+1; j < foundFiles.Count; j++)
					{
						if(AudioPlayerUtil.IsAudioFile(foundFiles[j]))
						{
							this.next = AudioPlayerObject.FromArticle(foundFiles[j], foundFiles);
							break;
						}
					}
				}
			}
		}

	}
}
