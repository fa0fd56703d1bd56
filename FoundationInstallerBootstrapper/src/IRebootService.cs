/*
 * Starts a reboot, optionally forced, and reports whether one is under way.
 */
namespace Foundation.Installer.Bootstrapper;

public interface IRebootService
{
    bool IsRebooting { get; }

    int Reboot(bool force = false);
}
