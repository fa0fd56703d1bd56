/*
 * Read-only on-access settings: a ransomware switch, thread counts for driver communication,
 * deferred and ransomware scanning, a rescan delay and several timeouts.
 */
using System;

namespace Calvotor.Aura.Scanner.OnAccessScan
{
	internal interface IOnAccessScanSettings
	{
		bool EnableRansomware { get; }

		int DriverCommunicationThreadsCount { get; }

		int DeferredScanningThreadsCount { get; }

		int RansomwareScanningThreadsCount { get; }

		TimeSpan RescanDelay { get; }

		TimeSpan CallbackTimeout { get; }

		TimeSpan OnlineImmediateScanTimeout { get; }

		TimeSpan OnlineDeferredScanTimeout { get; }

		TimeSpan OnlineRansomwareScanTimeout { get; }
	}
}
