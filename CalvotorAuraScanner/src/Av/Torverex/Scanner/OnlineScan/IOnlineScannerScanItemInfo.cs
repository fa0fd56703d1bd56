/*
 * Tracks one hash that is awaiting an online verdict. It holds a node in a linked list of strings,
 * its data and a settable priority, and it is set up through Initialize.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Calvotor.Aura.Scanner.OnlineScan
{
	internal interface IOnlineScannerScanItemInfo : IDisposable
	{
		event EventHandler Cancelled;

		LinkedListNode<string> QueueNode { get; }

		string Hash { get; }

		OnlineScannerScanItemInfoData Data { get; }

		OnlineScanPriority Priority { get; set; }

		bool IsAlive { get; }

		bool IsDestroyed { get; set; }

		void Initialize(string hash, OnlineScannerScanItemInfoData data, OnlineScanPriority priority);

		/// <summary>
		/// Each task it creates gets its own timeout and cancellation token.
		/// </summary>
		Task<OnlineScanResult> CreateTask(TimeSpan timeout, CancellationToken token);

		void SetResult(OnlineScanResult onlineScanResult);

        void StartTimeoutCountdown();
    }
}
