namespace Calvotor.PackageManager
{
    /// <summary>
    /// What the package manager is doing with a package. The manager's names (None, Downloading,
    /// WaitingInstallation, Installing) and the engine updater's (Idle, Pending, Busy, Completed)
    /// name the same states.
    /// </summary>
    public enum PackageActiveState
    {
        Idle,
        Pending,
        Busy,
        Completed,

        None = Idle,
        WaitingInstallation = Pending,
        Downloading = Busy,
        Installing = Busy
    }
}
