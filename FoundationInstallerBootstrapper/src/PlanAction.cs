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
    UninstallTornetor,
    /// <summary>
    /// Another version's action for an upgrade; this one plans an upgrade as Install.
    /// </summary>
    Upgrade
}
