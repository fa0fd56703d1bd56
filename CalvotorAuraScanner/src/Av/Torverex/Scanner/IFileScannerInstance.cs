/*
 * Describes a disposable scanner that scans one file synchronously with cancellation and raises an
 * event when it detects a threat.
 */
using System;
using System.Threading;
using Calvotor.Aura.Communicator.Communication.Models;

namespace Calvotor.Aura.Scanner
{
	internal interface IFileScannerInstance: IScannerInstance, IDisposable
	{
		event EventHandler<ThreatDetectedEventArgs> ThreatDetected;

		ScanFileResult ScanFile(FileScanItem file, CancellationToken token);
	}
}
