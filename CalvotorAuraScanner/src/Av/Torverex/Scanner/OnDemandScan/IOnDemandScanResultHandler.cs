/*
 * Handles a single on-demand file scan result asynchronously within a scanner context.
 */
using System.Threading.Tasks;

namespace Calvotor.Aura.Scanner.OnDemandScan
{
	internal interface IOnDemandScanResultHandler
	{
		Task HandleFileScanResultAsync(ScannerContext scannerContext, FileScanResult scanResult);
	}
}
