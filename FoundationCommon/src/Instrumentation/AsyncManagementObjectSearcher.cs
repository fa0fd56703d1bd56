using System;
using System.Collections.Generic;
using System.Management;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;

namespace Foundation.Common.Instrumentation
{
    /// <summary>
    /// Runs a WMI query off the calling thread and streams the results.
    /// </summary>
    public class AsyncManagementObjectSearcher : IDisposable, IAsyncDisposable
    {
        private readonly ManagementObjectSearcher _searcher;

        public AsyncManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            Check.NotNull(scope, nameof(scope));
            Check.NotNull(query, nameof(query));

            _searcher = new ManagementObjectSearcher(scope, query);
        }

        /// <summary>
        /// The query runs on the thread pool; each result is disposed once the consumer moves on.
        /// </summary>
        public async IAsyncEnumerable<ManagementBaseObject> Get([EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            using var results = await Task.Run(() => _searcher.Get(), cancellationToken).ConfigureAwait(false);

            foreach (ManagementBaseObject item in results)
            {
                using (item)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    yield return item;
                }
            }
        }

        public void Dispose()
        {
            _searcher.Dispose();
        }

        public ValueTask DisposeAsync()
        {
            Dispose();
            return default;
        }
    }

    /// <summary>
    /// Queries the WMI class of T (see <see cref="WmiClassFactory{T}"/>) and builds a T from each
    /// result.
    /// </summary>
    public sealed class AsyncManagementObjectSearcher<T> : IDisposable, IAsyncDisposable
    {
        private readonly AsyncManagementObjectSearcher _searcher;

        public AsyncManagementObjectSearcher()
            : this(null)
        {
        }

        /// <summary>
        /// The condition is a WQL WHERE clause without the keyword (see
        /// <see cref="WmiConditionBuilder"/>).
        /// </summary>
        public AsyncManagementObjectSearcher(string? condition)
        {
            _searcher = new AsyncManagementObjectSearcher(
                new ManagementScope(WmiClassFactory<T>.Namespace),
                WmiClassFactory<T>.CreateQuery(condition));
        }

        public async IAsyncEnumerable<T> Get([EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            await foreach (var item in _searcher.Get(cancellationToken).ConfigureAwait(false))
            {
                yield return WmiClassFactory<T>.Create(item);
            }
        }

        public void Dispose() => _searcher.Dispose();

        public ValueTask DisposeAsync() => _searcher.DisposeAsync();
    }
}
