namespace NntpApp.util {
	/// <summary>
	/// The builds of the program, one for each system.
	/// </summary>
	public enum ProgramVariant {
		NotSet,
		OS_Windows,
		OS_Windows64,
		OS_Mac,
		OS_Linux,
		OSX,
		MacOSX,
		WindowsWK,
		LinuxKDE,
		LinuxGnome,
		LinuxIntel,
		LinuxPowerPc,
		FreeBsdKDE,
		FreeBsdGnome,
		FreeBsdIntel,
		FreeBsdPower,
		Light
	}
}
