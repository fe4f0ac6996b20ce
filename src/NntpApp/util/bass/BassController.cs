/*
 * Keeps one process-wide owner of the native audio session. It holds a fixed table of codec
 * plugins, the channels callers register, the list of playable extensions, and the app volume as
 * an integer percentage persisted in AppConfig. Init runs once: it loads the plugins, starts the
 * library, applies the volume and narrows the extension list to the plugins that loaded. Exit
 * undoes this by disposing channels, freeing plugins and then freeing the library. Most state
 * changes happen under a lock on the instance.
 */
using System;
using System.Collections.Generic;
using NntpApp.nntp;

namespace NntpApp.util.bass
{
	public sealed class BassController
	{
		#region Private

		private class Plugin
		{
			public string PluginFile;
			public string[] Extensions;
			public BassPlugin BassPlugin;

			public Plugin(string file, string ext)
			{
				this.PluginFile = file;
				// For example, "ogg/aix" becomes ["ogg", "aix"].
				this.Extensions = ext.Split('/');
			}
		}

		#endregion

		#region Public

		public static readonly BassController Instance = new BassController();

		#endregion

		private bool initialized;
		private List<Plugin> plugins;
		private List<BassChannel> channels;
		private string[] supportedExtensions;
		private int volume;

		private BassController()
		{
			this.initialized = false;
			this.plugins = new List<Plugin>();
			this.channels = new List<BassChannel>();

			this.plugins.Add(new Plugin("bin\\bass_aac.dll", "m4a/m4p/m4b/mp4/aac"));
			this.plugins.Add(new Plugin("bin\\bass_ac3.dll", "ac3"));
			this.plugins.Add(new Plugin("bin\\bass_aix.dll", "ogg/aix"));
			this.plugins.Add(new Plugin("bin\\basshls.dll", "m3u8"));

			// Before Init every plugin counts as available, which gives 16 extensions: the 8
			// built-in ones plus m4a, m4p, m4b, mp4, aac, ac3, aix and m3u8.
			this.UpdateSupportedExtensions(false);
			this.volume = AppConfig.Instance.GetAudioPlayerVolume();
		}

		public void Init()
		{
			lock (this)
			{
				if (!this.initialized)
				{
					this.LoadPlugins();
					Bass.Init();
					this.SetAppVolume();
					this.UpdateSupportedExtensions(true);
					this.initialized = true;
				}
			}
		}

		public bool IsInitialized
		{
			get
			{
				lock (this)
				{
					return this.initialized;
				}
			}
		}

		public void SetVolume(int volume)
		{
			// An unchanged value returns early and nothing is written to config. Before Init the
			// value is only stored and persisted, and Init applies it later.
			if (volume != this.volume)
			{
				this.volume = volume;
				if (this.initialized)
				{
					this.SetAppVolume();
				}
				AppConfig.Instance.SetAudioPlayerVolume(volume);
			}
		}

		public int GetVolume()
		{
			return this.volume;
		}

		private void SetAppVolume()
		{
			try
			{
				// The percentage is scaled down, so 75 becomes 0.75f; any failure is ignored.
				Bass.SetVolume(this.volume * 0.01f);
			}
			catch
			{}
		}

		private void UpdateSupportedExtensions(Boolean loaded)
		{
			List<String> exts = new List<String>();
			exts.AddRange(new String[] {"mp3", "mp2", "mp1", "ogg", "flac", "wav", "aiff", "aif"});
			foreach (Plugin plugin in this.plugins)
			{
				// When loaded is true, a plugin whose load failed adds nothing. Duplicates are
				// skipped, such as ogg from the aix plugin.
				if (!loaded || plugin.BassPlugin != null)
				{
					foreach (String ext in plugin.Extensions)
					{
						if (!exts.Contains(ext))
						{
							exts.Add(ext);
						}
					}
				}
			}
			this.supportedExtensions = exts.ToArray();
		}

		public String[] SupportedExtensions()
		{
			// Returns the stored array itself, not a copy.
			return this.supportedExtensions;
		}

		private void LoadPlugins()
		{
			// Monitor locks are re-entrant, so the call from Init, which already holds this lock,
			// does not block.
			lock (this)
			{
				try
				{
					foreach (Plugin plugin in this.plugins)
					{
						// Plugins already loaded are skipped. TryPluginLoad leaves null on
						// failure, so a later call retries only those plugins.
						if (plugin.BassPlugin == null)
						{
							plugin.BassPlugin = Bass.TryPluginLoad(plugin.PluginFile);
						}
					}
				}
				catch (Exception e)
				{
					AppLog.Log(e);
				}
			}
		}

		public void AddChannel(BassChannel channel)
		{
			lock (this)
			{
				if (channel != null)
				{
					this.channels.Add(channel);
				}
			}
		}

		public void RemoveChannel(BassChannel channel)
		{
			lock (this)
			{
				if (channel != null)
				{
					// Removal uses BassHandle.Equals, so the first wrapper with the same native
					// handle value is removed.
					this.channels.Remove(channel);
				}
			}
		}

		public void Exit()
		{
			lock (this)
			{
				if (this.initialized)
				{
					// Cleared first. Channels and plugins are released before Bass.Free, and each
					// failure is logged without stopping the rest.
					this.initialized = false;
					this.FreeChannels();
					this.FreePlugins();
					try
					{
						Bass.Free();
					}
					catch (Exception e)
					{
						AppLog.Log(e);
					}
				}
			}
		}

		private void FreeChannels()
		{
			foreach (BassChannel channel in this.channels)
			{
				try
				{
					channel.Dispose();
				}
				catch (Exception e)
				{
					AppLog.Log(e);
				}
			}
			this.channels.Clear();
		}

		private void FreePlugins()
		{
			foreach (Plugin plugin in this.plugins)
			{
				try
				{
					if (plugin.BassPlugin != null)
					{
						Bass.PluginFree(plugin.BassPlugin);
					}
				}
				catch (Exception e)
				{
					AppLog.Log(e);
				}
				// Reset even if freeing failed, so a later Init loads this plugin again.
				plugin.BassPlugin = null;
			}
		}
	}
}
