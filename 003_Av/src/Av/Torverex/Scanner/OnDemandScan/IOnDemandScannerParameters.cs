namespace Av.Torverex.Scanner.OnDemandScan
{
	public interface IOnDemandScannerParameters
	{
		int WorkerThreads { get; }
	}
}
