namespace Foundation.Installer.Bootstrapper;

public enum ComponentState
{
	/// <summary>
	/// Unknown is 0, so it is the default value of the enum.
	/// </summary>
	Unknown,
	Installed,
	NotInstalled
}
