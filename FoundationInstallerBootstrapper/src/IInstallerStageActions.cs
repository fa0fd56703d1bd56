/*
 * Registers an ordered action for a stage and returns the registration as an IDisposable.
 */
using System;

namespace Foundation.Installer.Bootstrapper;

public interface IInstallerStageActions
{
    IDisposable RegisterAction(InstallerStage installerStage, Action<object> action, int order = 0);
}
