namespace Foundation.Installer.Bootstrapper;

public enum ComponentState
{
	/// <summary>
	/// Unknown is 0, so it is the default value of the enum.
	/// </summary>
	Unknown,
	Installed,
	NotInstalled,
	/// <summary>
	/// The names another version uses: a present package or a local feature is installed, an
	/// absent one is not.
	/// </summary>
	Present = Installed,
	Local = Installed,
	Absent = NotInstalled
}
