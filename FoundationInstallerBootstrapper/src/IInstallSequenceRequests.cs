/*
 * Tasks that complete when a given operation is requested. The state runners await them, with
 * their cancellation token, before they start planning.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Foundation.Installer.Bootstrapper;

public interface IInstallSequenceRequests
{
	Task WaitForInstallRequestedAsync(CancellationToken cancellationToken);

	Task WaitForUninstallRequestedAsync(CancellationToken cancellationToken);

	Task WaitForRepairRequestedAsync(CancellationToken cancellationToken);

	Task WaitForModifyRequestedAsync(CancellationToken cancellationToken);

  Task WaitForTornetorUninstallRequestedAsync(CancellationToken cancellationToken);
}
