/*
 * A state machine that is exposed only through a Start call.
 */
namespace Foundation.Installer.Bootstrapper.Automaton;

internal interface IInstallerStateMachine
{
    void Start();
}
