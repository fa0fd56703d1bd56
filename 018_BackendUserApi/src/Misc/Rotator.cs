/*
 * Enumerates each item of a list once, starting at a given index and wrapping to the front. Offset
 * counts steps taken from the start and is -1 before the first MoveNext; Index adds it to
 * startIndex and wraps. Dispose clears the list, which CheckDisposed hands to Check.NotDisposed on
 * later calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Backend.UserApi.Misc
{
    internal sealed class Rotator<TItem> : IEnumerator<TItem>
    {
        internal Rotator(List<TItem> items, int startIndex)
        {
            Check.NotNull(items, nameof(items));

            this.items = items;
            this.startIndex = startIndex;
            Offset = -1;
        }

        #region Properties

        /// <summary>
        /// startIndex must lie in 0..Count-1, because a single subtraction does the wrap. Example:
        /// Count 4, startIndex 2, offsets 0 to 3 give indexes 2, 3, 0, 1.
        /// </summary>
        public int Index
        {
            get
            {
                CheckDisposed();
                if (Offset == -1)
                {
                    throw new ArgumentOutOfRangeException("Index", "MoveNext must be called before retrieving the property");
                }

                if (Offset >= items.Count)
                {
                    throw new ArgumentOutOfRangeException("Index", "Offset is larger then maximum items");
                }

                var index = Offset + StartIndex;
                if (index > items.Count - 1)
                {
                    index -= items.Count;
                }

                return index;
            }
        }

        public TItem Current
        {
            get
            {
                CheckDisposed();
                if (Offset == -1)
                {
                    throw new ArgumentOutOfRangeException("Index", "MoveNext must be called before retrieving the property");
                }

                return items[Index];
            }
        }

        object IEnumerator.Current => Current;

        #endregion

        #region Fields

        private List<TItem> items;
        private readonly int startIndex;

        private ReadOnlyCollection<TItem> Items => items.AsReadOnly();

        private int StartIndex => startIndex;

        int Offset { get; set; }

        #endregion

        #region Methods

        public void Dispose()
        {
            items = null;
        }

        /// <summary>
        /// Pre-increments Offset and returns false after Count steps; further calls keep raising
        /// Offset, and Current then throws from Index.
        /// </summary>
        public bool MoveNext()
        {
            CheckDisposed();
            return ++Offset < items.Count;
        }

        /// <summary>
        /// Setting Offset to -1 restarts the walk at startIndex on the next MoveNext.
        /// </summary>
        public void Reset()
        {
            CheckDisposed();
            Offset = -1;
        }

        /// <summary>
        /// Gives default instead of throwing when disposed, before MoveNext, or past the end.
        /// </summary>
        public TItem CurrentOrDefault()
        {
            if (items == null || Offset == -1 || Offset >= Items.Count)
            {
                return default;
            }

            return items[Index];
        }

        /// <summary>
        /// Lets foreach run over the rotator; it returns this same instance, so iteration continues
        /// from the current Offset instead of restarting.
        /// </summary>
        public IEnumerator<TItem> GetEnumerator() => this;

        private void CheckDisposed() => Check.NotDisposed(items, GetType().Name);

        #endregion
    }
}
