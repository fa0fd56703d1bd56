/*
 * Exposes the number of worker threads for on-demand scanning.
 */
namespace Calvotor.Aura.Scanner.OnDemandScan
{
	public interface IOnDemandScannerParameters
	{
		int WorkerThreads { get; }
	}
}
