using System;
using System.Collections;
using System.Collections.Generic;

namespace Foundation.Common.Collections
{
    /// <summary>
    /// Keeps the last <see cref="Capacity"/> items pushed; a push into a full buffer drops the oldest item.
    /// Enumerates from the oldest item to the newest.
    /// </summary>
    /// <typeparam name="T">The type of the items.</typeparam>
    public sealed class RingBuffer<T> : IReadOnlyCollection<T>
    {
        private readonly T[] _items;
        private int _start;
        private int _count;

        /// <summary>
        /// Initializes a new instance of the <see cref="RingBuffer{T}"/> class.
        /// </summary>
        /// <param name="capacity">The number of items kept; must be positive.</param>
        public RingBuffer(int capacity)
        {
            if (capacity <= 0)
                throw new ArgumentOutOfRangeException(nameof(capacity), capacity, "The capacity must be positive.");

            _items = new T[capacity];
        }

        /// <summary>
        /// Gets the number of items kept at most.
        /// </summary>
        public int Capacity => _items.Length;

        /// <summary>
        /// Gets the number of items held.
        /// </summary>
        public int Count => _count;

        /// <summary>
        /// Gets whether the buffer holds <see cref="Capacity"/> items.
        /// </summary>
        public bool IsFull => _count == _items.Length;

        /// <summary>
        /// Adds an item, dropping the oldest one when the buffer is full.
        /// </summary>
        public void Push(T item)
        {
            if (IsFull)
            {
                _items[_start] = item;
                _start = (_start + 1) % _items.Length;
            }
            else
            {
                _items[(_start + _count) % _items.Length] = item;
                _count++;
            }
        }

        /// <summary>
        /// Removes every item.
        /// </summary>
        public void Clear()
        {
            Array.Clear(_items, 0, _items.Length);
            _start = 0;
            _count = 0;
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (var i = 0; i < _count; i++)
                yield return _items[(_start + i) % _items.Length];
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
