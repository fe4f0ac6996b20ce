namespace Org.Mentalis.Utilities
{
	/// <summary>
	/// RestartOptions specifies how the system should be restarted.
	/// </summary>
	public enum RestartOptions
	{
		/// <summary>Shuts down all processes running in the security context of the process that called the ExitWindowsEx function. Then it logs the user off.</summary>
		LogOff         = 0x00000000,
		/// <summary><b>Windows 2000, Windows XP:</b> Shuts down the system and turns off the power. The system must support the power-off feature.<br><br><b>Windows NT/2000/XP:</b> The calling process must have the SE_SHUTDOWN_NAME privilege.</br></br></summary>
		PowerOff       = 0x00000008,
		/// <summary>Shuts down the system and then restarts the system.<br><br><b>Windows NT/2000/XP:</b> The calling process must have the SE_SHUTDOWN_NAME privilege.</br></br></summary>
		Reboot         = 0x00000002,
		/// <summary>Shuts down the system to a point at which it is safe to turn off the power. All file buffers have been flushed to disk, and all running processes have stopped.<br><br><b>Windows NT/2000/XP:</b> The calling process must have the  SE_SHUTDOWN_NAME privilege. For more information, see Running with Special Privileges.</br></br></summary>
		ShutDown       = 0x00000001,
		/// <summary><b>Windows 98/Me:</b> Suspends the system (powers down without truly shutting down).</summary>
		Suspend        = -1,
		/// <summary><b>Windows 98/Me:</b> Hibernates the system (performs a totall shut-down that saves the memory contents to disk; this mode applies to systems with APM BIOS).</summary>
		Hibernate      = -2
	}
}
