/*
 * Read-only current installer stage and its data, with a change event.
 */
using System;

namespace Foundation.Installer.Bootstrapper;

public interface IInstallerStateInfo
{
    InstallerStage State { get; }

    object StateData { get; }

    event EventHandler<InstallerStateChangedEventArgs> StateChanged;
}
