/*
 * Describes a disposable ransomware scanner for process items that raises separate events for
 * terminate and quarantine findings and can mark items as priority.
 */
using System;

namespace Calvotor.Aura.Scanner.OnAccessScan
{
	internal interface IOnAccessRansomwareScanner: IDisposable
	{
		event EventHandler<RansomwareScannerNeedTerminateDetectedEventArgs> NeedTerminateDetected;
		event EventHandler<RansomwareScannerNeedQuarantineDetectedEventArgs> NeedQuarantineDetected;

		bool GetIsPriorityScanItem(RansomwareScanItem item);

		void ScanProcess(RansomwareScanItem item);
	}
}
