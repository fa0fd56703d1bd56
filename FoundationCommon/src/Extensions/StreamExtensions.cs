using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;

namespace Foundation.Common.Extensions
{
    /// <summary>
    /// Extension methods over streams.
    /// </summary>
    public static class StreamExtensions
    {
        /// <summary>
        /// Reads as <see cref="Stream.ReadAsync(byte[], int, int, CancellationToken)"/> does, giving up
        /// when no data came within <paramref name="timeout"/>.
        /// </summary>
        /// <exception cref="TimeoutException">Nothing was read within <paramref name="timeout"/>.</exception>
        public static async Task<int> ReadAsync(
            [NotNull] this Stream stream,
            [NotNull] byte[] buffer,
            int offset,
            int count,
            TimeSpan timeout,
            CancellationToken cancellationToken)
        {
            Check.NotNull(stream, nameof(stream));

            using (var cancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                var read = stream.ReadAsync(buffer, offset, count, cancellation.Token);
                var expired = Task.Delay(timeout, cancellation.Token);
                var first = await Task.WhenAny(read, expired).ConfigureAwait(false);

                // Stops the read given up on (where the stream honours the token) or the delay.
                cancellation.Cancel();
                if (first != read)
                {
                    // The abandoned read's failure is observed here, not left to the finalizer.
                    _ = read.ContinueWith(task => task.Exception, TaskContinuationOptions.OnlyOnFaulted);
                    cancellationToken.ThrowIfCancellationRequested();
                    throw new TimeoutException($"No data was read within {timeout}.");
                }

                return await read.ConfigureAwait(false);
            }
        }
    }
}
