using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;

namespace Foundation.Common.Collections
{
    /// <summary>
    /// A list that follows a source list, holding its items ordered by a key, ascending or
    /// descending; items with equal keys keep the source's order.
    /// </summary>
    /// <typeparam name="T">The type of the items.</typeparam>
    /// <typeparam name="TKey">The type of the key.</typeparam>
    public sealed class SortingObservableList<T, TKey> : FollowingObservableList<T, T>
    {
        private readonly Func<T, TKey> _keySelector;
        private readonly bool _descending;

        public SortingObservableList(
            [NotNull] IObservableReadOnlyCollection<T> source,
            [NotNull] Func<T, TKey> keySelector,
            bool descending,
            bool disposeSource = false)
            : base(source, disposeSource)
        {
            _keySelector = Check.NotNull(keySelector, nameof(keySelector));
            _descending = descending;
            Follow();
        }

        protected override IList<T> Make() =>
            (_descending ? Enumerable.OrderByDescending(Source, _keySelector) : Enumerable.OrderBy(Source, _keySelector)).ToList();
    }
}
