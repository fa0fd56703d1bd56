namespace Foundation.Installer.Bootstrapper.Presentation;

/// <summary>
/// Each method matches a PlanAction value, including UninstallTornetor.
/// </summary>
public interface IInstallationProcessLauncher
{
    void Install();

    void Uninstall();

    void Repair();

    void Modify();

    void UninstallTornetor();
}
