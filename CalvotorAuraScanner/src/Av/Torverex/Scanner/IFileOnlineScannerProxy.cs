/*
 * Declares an asynchronous contract that scans a file with a supplied scanner instance and
 * verifies the outcome online, bounded by a timeout and a cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Calvotor.Aura.Scanner.OnlineScan;

namespace Calvotor.Aura.Scanner
{
	interface IFileOnlineScannerProxy
	{
		Task<FileScanResult> ScanFileAndVerifyOnlineAsync(IFileScannerInstance scannerInstance, FileScanItem file, Func<ThreatDetectedEventArgs, OnlineScanPriority> getPriority, TimeSpan onlineScanTimeout, CancellationToken token);
	}
}
