/*
 * Holds the current stage and its data and announces each change. SetState assigns both properties
 * before raising StateChanged, so handlers always read a matching pair.
 */
using System;

namespace Foundation.Installer.Bootstrapper.Automaton
{
    internal sealed class InstallerStateInfo : IInstallerStateInfo, IInstallerStateSetter
    {
        public event EventHandler<InstallerStateChangedEventArgs> StateChanged;

        public InstallerStage State { get; private set; }

        public object StateData { get; private set; }

        public void SetState(InstallerStage state, object data)
        {
            State = state;
            StateData = data;
            StateChanged?.Invoke(this, new InstallerStateChangedEventArgs(state, data));
        }

    }
}
