/*
 * One awaitable UpdateAsync that takes a CancellationToken for callers to request stopping.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Calvotor.Aura.Manager.Update.PackageUpdater
{
	internal interface IAuraPackageUpdater
	{
		Task UpdateAsync(CancellationToken token);
	}
}
