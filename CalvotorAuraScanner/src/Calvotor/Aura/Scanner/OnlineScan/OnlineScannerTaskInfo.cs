/*
 * Tracks one online scan task's lifetime as a forward-only state machine guarded by a lock.
 * Initialize must come first and StartTimeoutCountdown second, and each may be called only once.
 * Dispose may be called at any point, ends the sequence, and releases the scan cancellation
 * registration and the timeout resources.
 */
using System;
using System.Threading;

namespace Calvotor.Aura.Scanner.OnlineScan
{
	internal sealed class OnlineScannerTaskInfo : IOnlineScannerTaskInfo
	{
		private readonly object mutex = new object();

		public TimeSpan Timeout { get; private set; }

		private CancellationTokenRegistration? scanCancellationTokenRegistration;
		private CancellationTokenRegistration? timeoutTokenRegistration;
		private CancellationTokenSource timeoutTokenSource;

		/// <summary>
		/// States only move forward, and CheckState rejects any call made out of this order.
		/// </summary>
		private enum State
		{
			Initialized,
			StartScan,
			StartTimeoutCountdown,
			IsDone
		}

		private State state = State.Initialized;

		/// <inheritdoc />
		public void Initialize(TimeSpan timeout, CancellationTokenRegistration cancellationTokenRegistration)
		{
			lock (mutex)
			{
				CheckState(State.Initialized);
				state = State.StartScan;
				Timeout = timeout;
				this.scanCancellationTokenRegistration = cancellationTokenRegistration;
			}
		}

		/// <inheritdoc />
		public void Dispose()
		{
			lock (mutex)
			{
				// Setting IsDone under the lock makes later Initialize or StartTimeoutCountdown
				// calls throw ObjectDisposedException; the disposals then run outside the lock.
				state = State.IsDone;
			}

			Thread.MemoryBarrier();
			scanCancellationTokenRegistration?.Dispose();
			timeoutTokenRegistration?.Dispose();
			timeoutTokenSource?.Dispose();
		}

		/// <inheritdoc />
		public void StartTimeoutCountdown(Action timeoutAction)
		{
			lock (mutex)
			{
				CheckState(State.StartScan);
				state = State.StartTimeoutCountdown;

				// With an infinite timeout, no source or registration is created, so timeoutAction
				// never runs.
				if (Timeout != System.Threading.Timeout.InfiniteTimeSpan)
				{
					// The source cancels itself once Timeout elapses, which invokes the registered
					// timeoutAction.
					timeoutTokenSource = new CancellationTokenSource(Timeout);
					timeoutTokenRegistration = timeoutTokenSource.Token.Register(timeoutAction);
				}
			}
		}

		/// <summary>
		///     Verifies the internal state of the object.
		/// </summary>
		/// <param name="demand">The expected state.</param>
		private void CheckState(State demand)
		{
			if (state != demand)
			{
				// A call made after Dispose reports disposal rather than a generic state error.
				if (state == State.IsDone)
				{
					throw new ObjectDisposedException(typeof(OnlineScannerTaskInfo).FullName);
				}

				throw new InvalidOperationException($"Invalid object state. Required {demand}, currently {state}.");
			}
		}
	}
}
