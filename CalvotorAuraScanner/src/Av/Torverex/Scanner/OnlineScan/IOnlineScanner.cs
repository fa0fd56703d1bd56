/*
 * Requests an online verdict for a hash and PE hash, file type and priority under a timeout and
 * cancellation. It also offers a parameterless Flush.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Calvotor.Aura.Communicator.Communication.Models;

namespace Calvotor.Aura.Scanner.OnlineScan
{
	internal interface IOnlineScanner
	{
		Task<OnlineScanResult> ScanAsync(string hash, string peHash, ScanFileType fileType, OnlineScanPriority priority, TimeSpan timeout, CancellationToken token);

		void Flush();
	}
}
