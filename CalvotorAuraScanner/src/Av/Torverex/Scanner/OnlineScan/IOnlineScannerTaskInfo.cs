/*
 * Holds a timeout and a cancellation registration set through Initialize, and starts a countdown
 * that receives its timeout action.
 */
using System;
using System.Threading;

namespace Calvotor.Aura.Scanner.OnlineScan
{
	internal interface IOnlineScannerTaskInfo : IDisposable
	{
		TimeSpan Timeout { get; }

		void Initialize(TimeSpan timeout, CancellationTokenRegistration cancellationTokenRegistration);

		void StartTimeoutCountdown(Action timeoutAction);
	}
}
