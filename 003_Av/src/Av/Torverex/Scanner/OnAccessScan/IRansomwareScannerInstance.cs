using System;
using Av.Torverex.Communicator.Communication.Models;

namespace Av.Torverex.Scanner.OnAccessScan
{
	/// <summary>
	/// Ransomware engine instance that raises ThreatDetected during ScanProcessForRansomware.
	/// </summary>
	internal interface IRansomwareScannerInstance : IScannerInstance, IDisposable
	{
		event EventHandler<ThreatDetectedEventArgs> ThreatDetected;

		RansomwareDetectionType ScanProcessForRansomware(RansomwareScanItem item);
	}
}
