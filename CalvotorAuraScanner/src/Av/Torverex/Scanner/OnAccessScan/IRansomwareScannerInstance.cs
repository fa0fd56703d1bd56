/*
 * Describes a disposable instance that checks one ransomware scan item, returns a detection type
 * and raises an event for detected threats.
 */
using System;
using Calvotor.Aura.Communicator.Communication.Models;

namespace Calvotor.Aura.Scanner.OnAccessScan
{
	internal interface IRansomwareScannerInstance : IScannerInstance, IDisposable
	{
		event EventHandler<ThreatDetectedEventArgs> ThreatDetected;

		RansomwareDetectionType ScanProcessForRansomware(RansomwareScanItem item);
	}
}
