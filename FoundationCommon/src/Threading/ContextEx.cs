using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Foundation.Common.Threading
{
    /// <summary>Moves the rest of an async method to another context.</summary>
    public static class ContextEx
    {
        /// <summary>
        /// Awaiting the result continues on a thread-pool (MTA) thread, without the caller's
        /// synchronization context. Unless <paramref name="forceYield"/> is set, a caller already
        /// on such a thread continues at once.
        /// </summary>
        public static ThreadPoolAwaitable SwitchToThreadPool(bool forceYield)
        {
            return new ThreadPoolAwaitable(forceYield);
        }

        public readonly struct ThreadPoolAwaitable
        {
            private readonly bool _forceYield;

            internal ThreadPoolAwaitable(bool forceYield)
            {
                _forceYield = forceYield;
            }

            public ThreadPoolAwaiter GetAwaiter() => new ThreadPoolAwaiter(_forceYield);
        }

        public readonly struct ThreadPoolAwaiter : ICriticalNotifyCompletion
        {
            private readonly bool _forceYield;

            internal ThreadPoolAwaiter(bool forceYield)
            {
                _forceYield = forceYield;
            }

            public bool IsCompleted =>
                !_forceYield
                && Thread.CurrentThread.IsThreadPoolThread
                && SynchronizationContext.Current == null;

            public void OnCompleted(Action continuation)
            {
                ThreadPool.QueueUserWorkItem(state => ((Action)state!)(), continuation);
            }

            public void UnsafeOnCompleted(Action continuation)
            {
                ThreadPool.UnsafeQueueUserWorkItem(state => ((Action)state!)(), continuation);
            }

            public void GetResult()
            {
            }
        }
    }
}
