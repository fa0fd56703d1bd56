/*
 * Queues file scans: ScanFile reports acceptance through its bool and hands back a task, and
 * FileScanCompleted announces finished results.
 */
using System;
using System.Threading.Tasks;

namespace Calvotor.Aura.Scanner.OnAccessScan
{
	internal interface IOnAccessDeferredFileScanner: IDisposable
	{
		event EventHandler<FileScanResultEventArgs> FileScanCompleted;

		bool ScanFile(FileScanItem file, out Task<FileScanResult> scanTask);
	}
}
