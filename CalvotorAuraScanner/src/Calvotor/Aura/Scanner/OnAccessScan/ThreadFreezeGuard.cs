/*
 * Runs each caller's Func<T> on a worker thread paired with the caller's managed thread id, so the
 * caller can stop waiting after a timeout while the work keeps running. Execute finds or creates
 * that pairing, passes the action through a shared ContextClass, signals StartWorkEvent and waits
 * on EndWorkEvent. The worker stores a result or an exception and then signals back. After a
 * timeout the pairing is marked frozen, and later calls from that caller fail until the worker has
 * finished; Dispose waits for the calls in flight, then stops and joins every worker.
 */
using System;

using System.Collections.Concurrent;

using System.Threading;

using Foundation.Annotations;

using Foundation.Common;

using Microsoft.Extensions.Logging;



namespace Calvotor.Aura.Scanner.OnAccessScan
{
    internal class ThreadFreezeGuard<T> : IThreadFreezeGuard<T>
    {
        public ThreadFreezeGuard(ILogger<ThreadFreezeGuard<T>> logger)
        {
            Check.NotNull(logger, nameof(logger));
            _logger = logger;
        }

        public void Dispose()
        {
            lock (_disposeLock)
            {
                lock (_actionLock)
                {
                    if (_disposed)
                        return;
                    _disposed = true;
                }

                // _disposed is already set under _actionLock, so no new Execute can raise
                // _busyCount again; this wait therefore ends once the calls already in flight
                // leave their finally block.
                _enterReadyEvent.Wait();
                _enterReadyEvent.Dispose();
                // A worker still running a frozen action only sees StopThreadEvent after that
                // action returns, so the Join below can block for as long as the action runs.
                foreach (var ctx in _workerList.Values)
                    ctx.Context.StopThreadEvent.Set();

                foreach (var t in _workerList.Values)
                {
                    t.Thread.Join();
                    t.Context.Dispose();
                }
            }
        }

        public T Execute(Func<T> action, TimeSpan timeout)
        {
            lock (_actionLock)
            {
                EnsureNotDisposed();
                // The disposed check and the increment share one lock with Dispose, so a call is
                // either rejected or counted before Dispose starts waiting on _enterReadyEvent.
                _busyCount++;
                if (_busyCount == 1)
                    _enterReadyEvent.Reset();
            }

            try
            {
                var tid = Environment.CurrentManagedThreadId;
                // Keyed by the calling thread's id, so each caller thread reuses one worker across
                // all its calls.
                var threadContext = _workerList.GetOrAdd(tid, AddThread);
                if (threadContext.Context.Frozen)
                {
                    // EndWorkEvent is auto-reset, so a zero-timeout WaitOne both tests and
                    // consumes the signal the worker sent after the earlier timeout; the stale
                    // result or exception from that abandoned run is then discarded.
                    if (!threadContext.Context.EndWorkEvent.WaitOne(0))
                    {
                        _logger.LogError("Thread {Tid} frozen", tid);
                        throw new ThreadFreezeException($"Thread {tid} frozen");
                    }

                    _logger.LogInformation("Thread {Tid} unfreezed", tid);
                    threadContext.Context.Result = null;
                    threadContext.Context.Exception = null;
                    threadContext.Context.Frozen = false;
                }

                // The worker clears Action before it sets EndWorkEvent, so a value still present
                // here means an earlier hand-off on this pairing has not completed.
                if (threadContext.Context.Action != null)
                    throw new InvalidOperationException("Nested call unsupported^");
                threadContext.Context.Action = action;
                threadContext.Context.StartWorkEvent.Set();
                // On timeout the action is not cancelled and keeps running on the worker; Frozen
                // makes the next call from this thread check whether it has finished.
                if (!threadContext.Context.EndWorkEvent.WaitOne(timeout))
                {
                    _logger.LogError("Thread {Tid} frozen", tid);
                    threadContext.Context.Frozen = true;
                    throw new ThreadFreezeException("Thread frozen");
                }

                try
                {
                    // Result is wrapped in Ref<T>, so null means no value was produced even when
                    // T's value is its default. A valid run sets exactly one of Result and
                    // Exception; any other combination is reported as an incorrect finish.
                    if (threadContext.Context.Exception == null)
                    {
                        return threadContext.Context.Result == null
                            ? throw new ThreadFreezeException("Thread finished incorrectly (1)")
                            : threadContext.Context.Result.Value;
                    }

                    if (threadContext.Context.Result != null)
                        throw new ThreadFreezeException("Thread finished incorrectly (2)");

                    throw new ThreadFreezeException("Error inside thread", threadContext.Context.Exception);
                }
                finally
                {
                    // Both fields are cleared on every path, because the worker rejects a new
                    // action while either is still set.
                    threadContext.Context.Result = null;
                    threadContext.Context.Exception = null;
                }
            }
            finally
            {
                // The decrement runs in finally, so a throwing call still releases a pending
                // Dispose once the count reaches zero.
                lock (_actionLock)
                {
                    _busyCount--;
                    if (_busyCount == 0)
                        _enterReadyEvent.Set();
                }
            }
        }

        private readonly ILogger _logger;
        private readonly ConcurrentDictionary<int, ThreadContext> _workerList = new();
        private readonly ManualResetEventSlim _enterReadyEvent = new(true);
        private readonly object _disposeLock = new();
        private readonly object _actionLock = new();
        private bool _disposed;
        private int _busyCount;

        private ThreadContext CreateThread(int tid)
        {
            var context = new ContextClass(tid);
            var thread = new Thread(ThreadProc);
            thread.Start(context);
            return new ThreadContext(thread, context);
        }

        private void ThreadProc(object context)
        {
            var ctx = (ContextClass) context;

            _logger.LogInformation("Entered thread {Tid} with {WorkerTid}",
                Environment.CurrentManagedThreadId, ctx.WorkerThreadId);
            try
            {
                // WaitAny returns the lowest signalled index, so a stop request takes priority
                // over pending work.
                var waitHandles = new WaitHandle[] {ctx.StopThreadEvent, ctx.StartWorkEvent};
                while (true)
                {
                    try
                    {
                        var handle = WaitHandle.WaitAny(waitHandles);
                        if (handle == 0)
                            return;
                        // These precondition failures are caught below and handed back to the
                        // caller as the stored Exception, like a failure of the action itself.
                        if (ctx.Action == null)
                            throw new ArgumentException("Action is not set");
                        if (ctx.Result != null)
                            throw new ArgumentException("Result is already set");
                        if (ctx.Exception != null)
                            throw new ArgumentException("Exception is already set");
                        ctx.Result = new Ref<T>(ctx.Action());
                    }
                    catch (Exception e)
                    {
                        ctx.Exception = e;
                    }
                    finally
                    {
                        // Action is cleared before EndWorkEvent is set, and both happen in
                        // finally, so the caller is released whether the action returned or threw.
                        ctx.Action = null;
                        ctx.EndWorkEvent.Set();
                    }
                }
            }
            finally
            {
                _logger.LogInformation("Leaving thread {Tid} working with {WorkerTid}",
                    Environment.CurrentManagedThreadId, ctx.WorkerThreadId);
            }
        }

        private void EnsureNotDisposed()
        {
            if (_disposed)
                throw new ObjectDisposedException(GetType().Name);
        }

        private ThreadContext AddThread(int tid)
            => CreateThread(tid);

        /// <summary>
        /// Shared between one caller thread and its worker. The plain fields are only handed over
        /// around the StartWorkEvent and EndWorkEvent signals; each side writes them only when the
        /// other is waiting.
        /// </summary>
        private class ContextClass : IDisposable
        {
            private readonly int _workerThreadId;

            private readonly AutoResetEvent _startWorkEvent = new(false);
            private readonly AutoResetEvent _endWorkEvent = new(false);
            private readonly ManualResetEvent _stopThreadEvent = new(false);

            private Func<T> _action;
            private Ref<T> _result;
            private Exception _exception;
            private bool _frozen;

            public ContextClass(int workerThreadId)
            {
                _workerThreadId = workerThreadId;
            }

            public int WorkerThreadId => _workerThreadId;
            public AutoResetEvent StartWorkEvent => _startWorkEvent;
            public AutoResetEvent EndWorkEvent => _endWorkEvent;
            public ManualResetEvent StopThreadEvent => _stopThreadEvent;

            public Func<T> Action
            {
                get => _action;
                set => _action = value;
            }

            public Ref<T> Result
            {
                get => _result;
                set => _result = value;
            }

            public Exception Exception
            {
                get => _exception;
                set => _exception = value;
            }

            public bool Frozen
            {
                get => _frozen;
                set => _frozen = value;
            }

            public void Dispose()
            {
                StartWorkEvent.Dispose();
                EndWorkEvent.Dispose();
                StopThreadEvent.Dispose();
            }
        } // ContextClass

        /// <summary>
        /// Keeps the worker thread with its context so that Dispose can signal, join and dispose
        /// each pair.
        /// </summary>
        private class ThreadContext
        {
            private readonly Thread _thread;
            private readonly ContextClass _context;

            public ThreadContext(Thread thread, ContextClass context)
            {
                _thread = thread;
                _context = context;
            }

            public Thread Thread => _thread;
            public ContextClass Context => _context;
        } // ThreadContext
    }
}
