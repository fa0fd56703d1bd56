/*
 * Declares a synchronous entry point that starts a ransomware scan of one item together with its
 * online verification.
 */
using System;
using System.Threading;
using Calvotor.Aura.Communicator.Communication.Models;
using Calvotor.Aura.Scanner.OnAccessScan;
using Calvotor.Aura.Scanner.OnlineScan;

namespace Calvotor.Aura.Scanner
{
	internal interface IRansomwareOnlineScannerProxy
	{
		/// <summary>
		/// Besides the bool result, it hands back a detection type and a delegate that produces the
		/// ransomware scan result when called.
		/// </summary>
		bool StartScanRansomwareAndVerifyOnline(IRansomwareScannerInstance scannerInstance, RansomwareScanItem item, Func<ThreatDetectedEventArgs, OnlineScanPriority> getPriority, TimeSpan onlineScanTimeout, CancellationToken token, out RansomwareDetectionType scanResult, out Func<RansomwareScanResult> scanEnd);
	}
}
