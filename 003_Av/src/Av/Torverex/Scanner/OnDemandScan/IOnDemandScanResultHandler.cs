using System.Threading.Tasks;

namespace Av.Torverex.Scanner.OnDemandScan
{
	internal interface IOnDemandScanResultHandler
	{
		Task HandleFileScanResultAsync(ScannerContext scannerContext, FileScanResult scanResult);
	}
}
