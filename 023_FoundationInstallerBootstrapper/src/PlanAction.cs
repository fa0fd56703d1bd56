namespace Foundation.Installer.Bootstrapper;

public enum PlanAction
{
    /// <summary>
    /// Unknown is 0 and the default. Member order sets the numeric values.
    /// </summary>
    Unknown,
    Install,
    Uninstall,
    Modify,
    Repair,
    UninstallTornetor
}
