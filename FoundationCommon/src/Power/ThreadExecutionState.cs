using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Threading;
using NLog;

namespace Foundation.Common.Power
{
    /// <summary>
    /// Counts the requests to stay awake and sets the execution state accordingly. The state
    /// belongs to the thread that sets it, so one thread of its own sets it every time.
    /// </summary>
    public sealed class ThreadExecutionState : IThreadExecutionState, IDisposable
    {
        /// <summary>
        /// ES_CONTINUOUS keeps the state until the next call, instead of resetting the idle timer
        /// only once.
        /// </summary>
        private const uint ES_CONTINUOUS = 0x80000000;
        private const uint ES_SYSTEM_REQUIRED = 0x00000001;

        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Wakes the worker. The bool queued is never read, because Run reads the request count.
        /// </summary>
        private readonly BlockingCollection<bool> _states = new BlockingCollection<bool>();
        private readonly Thread _thread;
        private int _requests;

        public ThreadExecutionState()
        {
            // SetThreadExecutionState applies to the calling thread, so every call goes through
            // this one thread.
            _thread = new Thread(Run) { IsBackground = true, Name = nameof(ThreadExecutionState) };
            _thread.Start();
        }

        public IDisposable RequireSystem()
        {
            // Only the 0 to 1 and 1 to 0 changes queue work; nested requests only count.
            if (Interlocked.Increment(ref _requests) == 1)
            {
                _states.Add(true);
            }

            // One flag per request, so disposing the same result twice releases only once. With
            // two requests and one disposed twice, the count goes 2, 1 and stays at 1.
            var released = 0;
            return new Releaser(() =>
            {
                if (Interlocked.Exchange(ref released, 1) == 0 && Interlocked.Decrement(ref _requests) == 0)
                {
                    _states.Add(false);
                }
            });
        }

        public void Dispose()
        {
            // Every result of RequireSystem must be disposed before this; after CompleteAdding,
            // the Add in a release throws. The loop ends once the queued items are handled, then
            // Join waits.
            _states.CompleteAdding();
            _thread.Join();
            _states.Dispose();
        }

        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint flags);

        private void Run()
        {
            foreach (var required in _states.GetConsumingEnumerable())
            {
                try
                {
                    // Applies the latest request only.
                    var state = Volatile.Read(ref _requests) > 0;
                    // Reading the count rather than the queued value keeps a quick release and
                    // re-request right. With true and false queued and the count back at 1, both
                    // passes set "system required".
                    if (SetThreadExecutionState(state ? ES_CONTINUOUS | ES_SYSTEM_REQUIRED : ES_CONTINUOUS) == 0)
                    {
                        Logger.Warn("The execution state could not be set to {0}", state ? "system required" : "normal");
                    }
                }
                catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
                {
                    // Where the call is missing, every change only logs.
                    Logger.Warn(e, "The execution state cannot be set on this system");
                }
            }
        }

        private sealed class Releaser : IDisposable
        {
            private readonly Action _release;

            public Releaser(Action release)
            {
                _release = release;
            }

            public void Dispose() => _release();
        }
    }
}
