using System;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Threading;

namespace Foundation.Memory
{
    /// <summary>
    /// Counts the intensive operations running: the low latency mode lasts while any operation
    /// that asked for it runs, and the compaction follows the end of the last operation that asked
    /// for it.
    /// </summary>
    public sealed class MemoryManager : IMemoryManager
    {
        private readonly object _sync = new object();
        private int _lowLatencyOperations;
        private int _compactingOperations;
        /// <summary>
        /// The mode in force when the first low-latency operation began; it is restored when the
        /// count drops back to 0.
        /// </summary>
        private GCLatencyMode _previousLatencyMode;

        public IDisposable StartIntensiveOperation(IntensiveOperationParams parameters)
        {
            lock (_sync)
            {
                // Only the step from 0 to 1 saves and switches the mode, so nested operations keep
                // the first saved value.
                if (parameters.HasFlag(IntensiveOperationParams.LowLatency) && _lowLatencyOperations++ == 0)
                {
                    _previousLatencyMode = GCSettings.LatencyMode;
                    GCSettings.LatencyMode = GCLatencyMode.SustainedLowLatency;
                }

                if (parameters.HasFlag(IntensiveOperationParams.CompactOnEnd))
                {
                    _compactingOperations++;
                }
            }

            // Makes disposal idempotent, so disposing the same handle twice decrements the counts
            // only once.
            var ended = 0;
            return new Operation(() =>
            {
                if (Interlocked.Exchange(ref ended, 1) == 0)
                {
                    End(parameters);
                }
            });
        }

        private void End(IntensiveOperationParams parameters)
        {
            // The decision is made under the lock, but the collection runs outside it so other
            // threads can start or end operations in the meantime.
            var compact = false;
            lock (_sync)
            {
                if (parameters.HasFlag(IntensiveOperationParams.LowLatency) && --_lowLatencyOperations == 0)
                {
                    GCSettings.LatencyMode = _previousLatencyMode;
                }

                if (parameters.HasFlag(IntensiveOperationParams.CompactOnEnd))
                {
                    compact = --_compactingOperations == 0;
                }
            }

            if (compact)
            {
                // CompactOnce applies only to the next blocking collection and then resets itself.
                GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
                // A forced, blocking and compacting collection of all generations.
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced, true, true);
                GC.WaitForPendingFinalizers();
                TrimWorkingSet();
            }
        }

        private static void TrimWorkingSet()
        {
            try
            {
                using var process = System.Diagnostics.Process.GetCurrentProcess();
                // Passing -1 for both sizes asks Windows to trim the working set as far as it can.
                SetProcessWorkingSetSize(process.Handle, new IntPtr(-1), new IntPtr(-1));
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
            }
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool SetProcessWorkingSetSize(IntPtr process, IntPtr minimumWorkingSetSize, IntPtr maximumWorkingSetSize);

        private sealed class Operation : IDisposable
        {
            private readonly Action _end;

            public Operation(Action end) => _end = end;

            public void Dispose() => _end();
        }
    }
}
