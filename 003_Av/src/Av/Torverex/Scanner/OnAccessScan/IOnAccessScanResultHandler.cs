using System;
using System.Threading.Tasks;

namespace Av.Torverex.Scanner.OnAccessScan
{
	internal interface IOnAccessScanResultHandler
	{
		Task HandleFileScanResultAsync(ScannerContext scannerContext, FileScanResult scanResult);

		Task HandleRansomwareScanResultAsync(ScannerContext scannerContext, Guid threatId, RansomwareScanResult scanResult);
	}
}
