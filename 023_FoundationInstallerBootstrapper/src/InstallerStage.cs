namespace Foundation.Installer.Bootstrapper;

public enum InstallerStage
{
	/// <summary>
	/// Initializing is 0 and the default. Member order sets the numeric values.
	/// </summary>
	Initializing,
	StartupNotPresent,
	StartupPresent,
	StartupUpgrade,
	Processing,
	Finished,
	Error,
  TornetorUpdate,
  TornetorUninstall
}
