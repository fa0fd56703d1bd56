using System;
using System.Buffers;

namespace Foundation.Common.Primitives
{
    /// <summary>
    /// Rents buffers from the shared array pool; disposing the buffer returns it.
    /// </summary>
    public static class DisposableBuffer
    {
        /// <summary>
        /// Rents a buffer of at least <paramref name="minimumLength"/> items.
        /// </summary>
        public static DisposableBuffer<T> Rent<T>(int minimumLength) => new DisposableBuffer<T>(ArrayPool<T>.Shared.Rent(minimumLength));
    }

    /// <summary>
    /// A buffer rented from the shared array pool; disposing it returns the buffer to the pool.
    /// </summary>
    /// <typeparam name="T">The type of the items.</typeparam>
    public sealed class DisposableBuffer<T> : IDisposable
    {
        private T[]? _buffer;

        internal DisposableBuffer(T[] buffer)
        {
            _buffer = buffer;
        }

        /// <summary>
        /// Gets the rented array; it may be longer than asked for.
        /// </summary>
        public T[] Buffer => _buffer ?? throw new ObjectDisposedException(nameof(DisposableBuffer<T>));

        /// <summary>
        /// Returns the buffer to the pool.
        /// </summary>
        public void Dispose()
        {
            var buffer = System.Threading.Interlocked.Exchange(ref _buffer, null);
            if (buffer != null)
                ArrayPool<T>.Shared.Return(buffer);
        }
    }
}
