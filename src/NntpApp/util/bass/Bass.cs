/*
 * Wraps the native audio library's flat functions in static methods that turn its failure values
 * into exceptions. Each public method calls a private extern and compares the result with that
 * function's failure value (false, zero, -1 or any negative number). On failure it calls
 * ThrowBassException, which reads the library's last error code. Handles returned by the native
 * side are wrapped in BassStream or BassPlugin objects, and those wrappers are passed back in
 * through their integer handle. BassController drives Init at startup and Free at exit.
 */
using System;
using System.Runtime.InteropServices;

namespace NntpApp.util.bass
{
	public static class Bass
	{
		#region Private

		/// <summary>
		/// Every import below binds to this one library name; codec plugins are loaded separately
		/// through BASS_PluginLoad.
		/// </summary>
		private const String DllName = "bass.dll";
		/// <summary>
		/// ORed into the flags of calls whose imports marshal strings as UTF-16 (CharSet.Unicode).
		/// </summary>
		private const uint BassUnicode = 0x80000000;
		private const uint BassNone = 0;

		[DllImport(Bass.DllName, EntryPoint = "BASS_Init")]
		private static extern bool BASS_Init(int Device, int Freq, int Flags, IntPtr Handle, Guid ClsID_Output);

		/// <summary>
		/// Second binding of the same native entry point, so a null can be passed for the output
		/// class id instead of a Guid; AsAny passes it as a null pointer (mono cannot marshal a
		/// plain object).
		/// </summary>
		[DllImport(Bass.DllName, EntryPoint = "BASS_Init")]
		private static extern bool BASS_Init(int Device, int Freq, int Flags, IntPtr Handle, [MarshalAs(UnmanagedType.AsAny)] Object ClsID_Output);

		[DllImport(Bass.DllName, EntryPoint = "BASS_Free")]
		private static extern bool BASS_Free();

		[DllImport(Bass.DllName, EntryPoint = "BASS_ErrorGetCode")]
		private static extern BassErrorCode BASS_ErrorGetCode();

		/// <summary>
		/// CharSet.Unicode marshals the path as UTF-16, which is why PluginLoad passes BassUnicode
		/// in the flags.
		/// </summary>
		[DllImport(Bass.DllName, EntryPoint = "BASS_PluginLoad", CharSet = CharSet.Unicode)]
		private static extern int BASS_PluginLoad(String File, uint Flags);

		[DllImport(Bass.DllName, EntryPoint = "BASS_PluginFree")]
		private static extern bool BASS_PluginFree(int Handle);

		[DllImport(Bass.DllName, EntryPoint = "BASS_GetVolume")]
		private static extern float BASS_GetVolume();

		[DllImport(Bass.DllName, EntryPoint = "BASS_SetVolume")]
		private static extern bool BASS_SetVolume(float Volume);

		[DllImport(Bass.DllName, EntryPoint = "BASS_StreamCreateFile", CharSet = CharSet.Unicode)]
		private static extern int BASS_StreamCreateFile(Boolean Mem, String File, Int64 Offset, Int64 Length, uint Flags);

		[DllImport(Bass.DllName, EntryPoint = "BASS_StreamCreateFileUser")]
		private static extern int BASS_StreamCreateFileUser(int system, uint Flags, ref BassFileProcs Procs, IntPtr User);

		/// <summary>
		/// No CharSet is given, so the URL uses the default ANSI marshalling, and StreamCreateURL
		/// does not add BassUnicode.
		/// </summary>
		[DllImport(Bass.DllName, EntryPoint = "BASS_StreamCreateURL")]
		private static extern int BASS_StreamCreateURL(String Url, int Offset, uint Flags, IntPtr Proc, IntPtr User);

		[DllImport(Bass.DllName, EntryPoint = "BASS_StreamFree")]
		private static extern bool BASS_StreamFree(int Handle);

		[DllImport(Bass.DllName, EntryPoint = "BASS_StreamGetFilePosition")]
		private static extern Int64 BASS_StreamGetFilePosition(int Handle, int Mode);

		[DllImport(Bass.DllName, EntryPoint = "BASS_ChannelPlay")]
		private static extern bool BASS_ChannelPlay(int Handle, Boolean Restart);

		[DllImport(Bass.DllName, EntryPoint = "BASS_ChannelPause")]
		private static extern bool BASS_ChannelPause(int Handle);

		[DllImport(Bass.DllName, EntryPoint = "BASS_ChannelStop")]
		private static extern bool BASS_ChannelStop(int Handle);

		[DllImport(Bass.DllName, EntryPoint = "BASS_ChannelSetAttribute")]
		private static extern bool BASS_ChannelSetAttribute(int Handle, uint Attrib, float Value);

		[DllImport(Bass.DllName, EntryPoint = "BASS_ChannelGetAttribute")]
		private static extern bool BASS_ChannelGetAttribute(int Handle, uint Attrib, out float Value);

		[DllImport(Bass.DllName, EntryPoint = "BASS_ChannelIsActive")]
		private static extern int BASS_ChannelIsActive(int Handle);

		[DllImport(Bass.DllName, EntryPoint = "BASS_ChannelGetLength")]
		private static extern Int64 BASS_ChannelGetLength(int Handle, uint Mode);

		[DllImport(Bass.DllName, EntryPoint = "BASS_ChannelGetPosition")]
		private static extern Int64 BASS_ChannelGetPosition(int Handle, uint Mode);

		[DllImport(Bass.DllName, EntryPoint = "BASS_ChannelBytes2Seconds")]
		private static extern double BASS_ChannelBytes2Seconds(int Handle, Int64 Position);

		[DllImport(Bass.DllName, EntryPoint = "BASS_ChannelSeconds2Bytes")]
		private static extern Int64 BASS_ChannelSeconds2Bytes(int Handle, double Position);

		[DllImport(Bass.DllName, EntryPoint = "BASS_ChannelSetPosition")]
		private static extern bool BASS_ChannelSetPosition(int Handle, Int64 Position, uint Mode);

		[DllImport(Bass.DllName, EntryPoint = "BASS_ChannelSlideAttribute")]
		private static extern bool BASS_ChannelSlideAttribute(int Handle, uint Attrib, float Value, int Time);

		#endregion

		#region Public

		public static void Init(int Device, int Freq, int Flags, IntPtr Handle, Guid ClsID)
		{
			if (!Bass.BASS_Init(Device, Freq, Flags, Handle, ClsID))
			{
				Bass.ThrowBassException();
			}
		}

		/// <summary>
		/// This overload is picked whenever ClsID is null, since null cannot convert to Guid; it
		/// forwards to the AsAny binding.
		/// </summary>
		public static void Init(int Device, int Freq, int Flags, IntPtr Handle, Object ClsID)
		{
			if (!Bass.BASS_Init(Device, Freq, Flags, Handle, ClsID))
			{
				Bass.ThrowBassException();
			}
		}

		/// <summary>
		/// Uses fixed arguments: device -1, frequency 44100, no flags and no window handle. The
		/// null class id selects the Object overload.
		/// </summary>
		public static void Init()
		{
			Init(-1, 44100, 0, IntPtr.Zero, null);
		}

		/// <summary>
		/// Throws a BassException carrying the last native error code. If that code is OK, nothing
		/// is thrown and the calling wrapper goes on to return its failure value; GetVolume, for
		/// example, would then return -1.
		/// </summary>
		public static void ThrowBassException()
		{
			BassErrorCode errorCode = Bass.BASS_ErrorGetCode();
			if (errorCode != BassErrorCode.OK)
			{
				throw new BassException(errorCode);
			}
		}

		/// <summary>
		/// Returns the enum member name, e.g. TIMEOUT for 13. A value shared by several members
		/// comes back as one of its aliases.
		/// </summary>
		public static String GetErrorDescription(BassErrorCode errorCode)
		{
			return errorCode.ToString();
		}

		public static void Free()
		{
			if (!Bass.BASS_Free())
			{
				Bass.ThrowBassException();
			}
		}

		public static void SetVolume(float volume)
		{
			if (!Bass.BASS_SetVolume(volume))
			{
				Bass.ThrowBassException();
			}
		}

		public static float GetVolume()
		{
			float volume = Bass.BASS_GetVolume();

			// The volume call signals failure by returning -1 rather than a bool.
			if (volume == -1f)
			{
				Bass.ThrowBassException();
			}

			return volume;
		}

		public static BassStream StreamCreateFile(String file, Int64 offset, Int64 length, uint flags)
		{
			// The Unicode flag is forced on because the import marshals file as UTF-16; the
			// caller's other flag bits are kept.
			flags |= Bass.BassUnicode;

			// Mem is always false here, so this wrapper opens only by path.
			int stream = Bass.BASS_StreamCreateFile(false, file, offset, length, flags);
			// A zero handle signals failure for every stream-creating call.
			if (stream == 0)
			{
				Bass.ThrowBassException();
			}

			return new BassStream(stream);
		}

		public static BassStream StreamCreateFile(String file)
		{
			// Passes zeros for offset, length and flags; the overload above still adds the Unicode
			// flag.
			return Bass.StreamCreateFile(file, 0, 0, 0);
		}

		public static BassStream StreamCreateFileUser(BassStreamFileSystem system, uint flags, BassFile file)
		{
			// Procs is a copy, but the delegates it references belong to file. Marshalled function
			// pointers stay valid only while their delegates are reachable, so file must stay
			// reachable for as long as the stream uses it.
			BassFileProcs procs = file.GetFileProcs();

			// User data is IntPtr.Zero; each callback reaches its BassFile through the delegate's
			// bound target instead.
			int stream = Bass.BASS_StreamCreateFileUser((int)system, flags, ref procs, IntPtr.Zero);
			if (stream == 0)
			{
				Bass.ThrowBassException();
			}

			return new BassStream(stream);
		}

		public static BassStream StreamCreateURL(String url)
		{
			return StreamCreateURL(url, 0, 0);
		}

		public static BassStream StreamCreateURL(String url, int offset, uint flags)
		{
			int stream = Bass.BASS_StreamCreateURL(url, offset, flags, IntPtr.Zero, IntPtr.Zero);
			if (stream == 0)
			{
				Bass.ThrowBassException();
			}

			return new BassStream(stream);
		}

		/// <summary>
		/// Accepts any BassChannel; BassStream._Free passes itself here.
		/// </summary>
		public static void StreamFree(BassChannel stream)
		{
			if (!Bass.BASS_StreamFree(stream.Value))
			{
				Bass.ThrowBassException();
			}
		}

		public static Int64 StreamGetFilePosition(BassStream stream, BassFilePos mode)
		{
			Int64 position = Bass.BASS_StreamGetFilePosition(stream.Value, (int)mode);
			// The 64-bit position, length and byte-conversion calls use -1 as their failure value.
			if (position == -1)
			{
				Bass.ThrowBassException();
			}

			return position;
		}

		public static void ChannelPlay(BassHandle handle, Boolean restart)
		{
			if (!Bass.BASS_ChannelPlay(handle.Value, restart))
			{
				Bass.ThrowBassException();
			}
		}

		public static void ChannelPlay(BassHandle handle)
		{
			ChannelPlay(handle, false);
		}

		public static void ChannelPause(BassHandle handle)
		{
			if (!Bass.BASS_ChannelPause(handle.Value))
			{
				Bass.ThrowBassException();
			}
		}

		public static void ChannelStop(BassHandle handle)
		{
			if (!Bass.BASS_ChannelStop(handle.Value))
			{
				Bass.ThrowBassException();
			}
		}

		public static void ChannelSetAttribute(BassHandle handle, BassAttribute attrib, float value)
		{
			if (!Bass.BASS_ChannelSetAttribute(handle.Value, (uint)attrib, value))
			{
				Bass.ThrowBassException();
			}
		}

		public static float ChannelGetAttribute(BassHandle handle, BassAttribute attrib)
		{
			float value;
			if (!Bass.BASS_ChannelGetAttribute(handle.Value, (uint)attrib, out value))
			{
				Bass.ThrowBassException();
			}

			return value;
		}

		public static void ChannelSetVolume(BassHandle handle, float volume)
		{
			Bass.ChannelSetAttribute(handle, BassAttribute.Volume, volume);
		}

		public static float ChannelGetVolume(BassHandle handle)
		{
			return Bass.ChannelGetAttribute(handle, BassAttribute.Volume);
		}

		public static BassActive ChannelIsActive(BassHandle handle)
		{
			// There is no error check here: the native int is cast straight to BassActive, so an
			// unlisted value becomes an unnamed enum value.
			return (BassActive)Bass.BASS_ChannelIsActive(handle.Value);
		}

		public static Int64 ChannelGetLength(BassHandle handle)
		{
			// Mode is fixed at 0; BassChannel feeds the result to ChannelBytesToSeconds.
			Int64 length = Bass.BASS_ChannelGetLength(handle.Value, 0);
			if (length == -1)
			{
				Bass.ThrowBassException();
			}

			return length;
		}

		public static Int64 ChannelGetPosition(BassHandle handle)
		{
			Int64 position = Bass.BASS_ChannelGetPosition(handle.Value, 0);
			if (position == -1)
			{
				Bass.ThrowBassException();
			}

			return position;
		}

		public static double ChannelBytesToSeconds(BassHandle handle, Int64 position)
		{
			double seconds = Bass.BASS_ChannelBytes2Seconds(handle.Value, position);
			// Any negative result counts as failure here, not just -1.
			if (seconds < 0)
			{
				Bass.ThrowBassException();
			}

			return seconds;
		}

		public static Int64 ChannelSecondsToBytes(BassHandle handle, double seconds)
		{
			Int64 position = Bass.BASS_ChannelSeconds2Bytes(handle.Value, seconds);
			if (position == -1)
			{
				Bass.ThrowBassException();
			}

			return position;
		}

		public static void ChannelSetPosition(BassHandle handle, Int64 position)
		{
			if (!Bass.BASS_ChannelSetPosition(handle.Value, position, 0))
			{
				Bass.ThrowBassException();
			}
		}

		public static void ChannelSlideAttribute(BassHandle handle, BassAttribute attrib, float value, TimeSpan time)
		{
			// The TimeSpan is truncated to whole milliseconds, so 1.5 s becomes 1500 and 0.4 ms
			// becomes 0.
			if (!Bass.BASS_ChannelSlideAttribute(handle.Value, (uint)attrib, value, (int)time.TotalMilliseconds))
			{
				Bass.ThrowBassException();
			}
		}

		public static BassPlugin PluginLoad(String file)
		{
			int plugin = Bass.BASS_PluginLoad(file, Bass.BassUnicode);
			if (plugin == 0)
			{
				Bass.ThrowBassException();
			}

			return new BassPlugin(plugin);
		}

		/// <summary>
		/// Swallows every exception, including BassException, and returns null, so callers test for
		/// null instead of catching. BassController relies on this to skip plugins that fail to
		/// load.
		/// </summary>
		public static BassPlugin TryPluginLoad(String file)
		{
			BassPlugin plugin;
			try
			{
				plugin = Bass.PluginLoad(file);
			}
			catch
			{
				plugin = null;
			}
			return plugin;
		}

		public static void PluginFree(BassPlugin plugin)
		{
			// A null plugin is ignored, which matches the null that TryPluginLoad returns on
			// failure.
			if (plugin != null)
			{
				if (!Bass.BASS_PluginFree(plugin.Handle))
				{
					Bass.ThrowBassException();
				}
			}
		}

		#endregion
	}
}
