/*
 * Handles on-access scan outcomes asynchronously within a scanner context, with file results and
 * threat-id-linked ransomware results handled separately.
 */
using System;
using System.Threading.Tasks;

namespace Calvotor.Aura.Scanner.OnAccessScan
{
	internal interface IOnAccessScanResultHandler
	{
		Task HandleFileScanResultAsync(ScannerContext scannerContext, FileScanResult scanResult);

		Task HandleRansomwareScanResultAsync(ScannerContext scannerContext, Guid threatId, RansomwareScanResult scanResult);
	}
}
