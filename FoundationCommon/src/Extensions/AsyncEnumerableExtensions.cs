using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;

namespace Foundation.Common.Extensions
{
    /// <summary>
    /// Extension methods over asynchronous sequences.
    /// </summary>
    public static class AsyncEnumerableExtensions
    {
        /// <summary>
        /// Reads the whole sequence into an array.
        /// </summary>
        public static async Task<T[]> ToArrayAsync<T>([NotNull] this IAsyncEnumerable<T> source, CancellationToken cancellationToken = default)
        {
            Check.NotNull(source, nameof(source));

            var items = new List<T>();
            await foreach (var item in source.WithCancellation(cancellationToken).ConfigureAwait(false))
                items.Add(item);

            return items.ToArray();
        }
    }
}
