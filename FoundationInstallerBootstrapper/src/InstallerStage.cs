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
  TornetorUninstall,
  /// <summary>
  /// The names another version gives the stages above.
  /// </summary>
  NotPresent = StartupNotPresent,
  Present = StartupPresent,
  Upgrade = StartupUpgrade,
  TornetorInstallation = TornetorUpdate,
  TornetorUninstalling = TornetorUninstall,
  /// <summary>
  /// Stages of another version that no state of this machine enters.
  /// </summary>
  Cancelling = TornetorUninstall + 1,
  Rebooting
}
