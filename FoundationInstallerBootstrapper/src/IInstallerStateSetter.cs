/*
 * Sets the current installer stage together with its data.
 */
namespace Foundation.Installer.Bootstrapper;

internal interface IInstallerStateSetter
{
    void SetState(InstallerStage state, object data);
}
