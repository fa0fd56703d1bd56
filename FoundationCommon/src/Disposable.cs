using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;

namespace Foundation.Common
{
    /// <summary>
    /// Creates disposables from actions and from other disposables.
    /// </summary>
    public static class Disposable
    {
        /// <summary>
        /// Creates a disposable that runs <paramref name="dispose"/> once, on the first Dispose.
        /// </summary>
        public static IDisposable Create([NotNull] Action dispose)
        {
            Check.NotNull(dispose, nameof(dispose));

            return new ActionDisposable(dispose);
        }

        /// <summary>
        /// Creates a disposable that runs <paramref name="dispose"/> with <paramref name="state"/> once, on the first Dispose.
        /// </summary>
        public static IDisposable Create<TState>([NotNull] Action<TState> dispose, TState state)
        {
            Check.NotNull(dispose, nameof(dispose));

            return new ActionDisposable(() => dispose(state));
        }

        /// <summary>
        /// Creates a disposable that disposes every one of <paramref name="disposables"/> once, in order.
        /// </summary>
        public static IDisposable Create([NotNull] params IDisposable[] disposables)
        {
            return Create((IEnumerable<IDisposable>)disposables);
        }

        /// <summary>
        /// Creates a disposable that disposes every one of <paramref name="disposables"/> once, in order.
        /// The sequence is read at once.
        /// </summary>
        public static IDisposable Create([NotNull] IEnumerable<IDisposable> disposables)
        {
            Check.NotNull(disposables, nameof(disposables));

            var items = disposables.ToArray();
            return new ActionDisposable(() => DisposeAll(items));
        }

        /// <summary>
        /// Combines the disposables of a sequence into one that disposes each of them once, in order.
        /// </summary>
        public static IDisposable ToDisposable([NotNull] this IEnumerable<IDisposable> disposables)
        {
            return Create(disposables);
        }

        /// <summary>
        /// Disposes <paramref name="value"/> when it is disposable.
        /// </summary>
        public static void TryDispose([CanBeNull] this object? value)
        {
            (value as IDisposable)?.Dispose();
        }

        /// <summary>
        /// Disposes <paramref name="value"/> asynchronously when it supports asynchronous disposal.
        /// </summary>
        /// <returns><see langword="true"/> if the value was disposed.</returns>
        public static async Task<bool> TryAsyncDispose([CanBeNull] this object? value)
        {
            if (value is IAsyncDisposable disposable)
            {
                await disposable.DisposeAsync().ConfigureAwait(false);
                return true;
            }

            return false;
        }

        private static void DisposeAll(IDisposable[] items)
        {
            List<Exception>? errors = null;
            foreach (var item in items)
            {
                try
                {
                    item?.Dispose();
                }
                catch (Exception e)
                {
                    (errors ??= new List<Exception>()).Add(e);
                }
            }

            if (errors != null)
                throw new AggregateException(errors);
        }

        private sealed class ActionDisposable : IDisposable
        {
            private Action? _dispose;

            public ActionDisposable(Action dispose)
            {
                _dispose = dispose;
            }

            public void Dispose()
            {
                Interlocked.Exchange(ref _dispose, null)?.Invoke();
            }
        }
    }
}
