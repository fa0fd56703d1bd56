/*
 * Runs one stage's work asynchronously. A runner may end by requesting a transition on the given
 * state.
 */
using System.Threading;
using System.Threading.Tasks;
using Foundation.Installer.Bootstrapper.Automaton.Base;

namespace Foundation.Installer.Bootstrapper.Automaton;

public interface IAsyncInstallerStateRunner
{
    Task RunAsync(IStateBase<InstallerStage> state, object data, CancellationToken cancellationToken);
}
