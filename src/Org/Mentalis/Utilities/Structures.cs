/*
 * Win32 structures for adjusting token privileges, laid out sequentially; every field is a 4-byte
 * int, so 1-byte packing changes no offsets.
 */
using System.Runtime.InteropServices;

namespace Org.Mentalis.Utilities
{
	#region Structures
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	internal struct TOKEN_PRIVILEGES
	{ 
		/// <summary>
		/// Only one LUID_AND_ATTRIBUTES is embedded, so this struct carries a single privilege.
		/// </summary>
		public int PrivilegeCount;
		public LUID_AND_ATTRIBUTES Privileges;
	}

	[StructLayout(LayoutKind.Sequential, Pack=1)]
	internal struct LUID 
	{
		/// <summary>
		/// A LUID is a 64-bit identifier split into low and high 32-bit halves.
		/// </summary>
		public int LowPart;
		public int HighPart;
	}

	[StructLayout(LayoutKind.Sequential, Pack=1)]
	internal struct LUID_AND_ATTRIBUTES
	{
		public LUID pLuid;
		public int Attributes;
	}
	#endregion Structures
}
