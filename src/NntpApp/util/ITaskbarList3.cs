/*
 * COM interop view of the Windows taskbar list interface, used to set taskbar progress for a
 * window handle.
 */
using System;
using System.Runtime.InteropServices;

namespace NntpApp.util
{
	[ComImport(), Guid("ea1afb91-9e28-4b86-90e9-9e9f8a5eefaf"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface ITaskbarList3
	{
		/// <summary>
		/// Members follow the native vtable order, base-interface methods first; reordering them
		/// would call the wrong native slots.
		/// </summary>
		[PreserveSig]
		void HrInit();

		[PreserveSig]
		void AddTab(IntPtr hwnd);

		[PreserveSig]
		void DeleteTab(IntPtr hwnd);

		[PreserveSig]
		void ActivateTab(IntPtr hwnd);

		[PreserveSig]
		void SetActiveAlt(IntPtr hwnd);

		[PreserveSig]
		void MarkFullscreenWindow(IntPtr hwnd, [MarshalAs(UnmanagedType.Bool)] bool fFullscreen);

		/// <summary>
		/// Without PreserveSig, a failing HRESULT here is raised as an exception.
		/// </summary>
		void SetProgressValue(IntPtr hwnd, ulong ullCompleted, ulong ullTotal);

		void SetProgressState(IntPtr hwnd, ThumbnailProgressState tbpFlags);
	}
}
