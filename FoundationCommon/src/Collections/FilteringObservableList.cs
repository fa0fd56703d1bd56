using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;

namespace Foundation.Common.Collections
{
    /// <summary>
    /// A list that follows a source list, holding, in the source's order, the source items that pass
    /// a predicate; the predicate is asked again for every item on each change of the source.
    /// </summary>
    /// <typeparam name="T">The type of the items.</typeparam>
    public sealed class FilteringObservableList<T> : FollowingObservableList<T, T>
    {
        private readonly Func<T, bool> _predicate;

        public FilteringObservableList(
            [NotNull] IObservableReadOnlyCollection<T> source,
            [NotNull] Func<T, bool> predicate,
            bool disposeSource = false)
            : base(source, disposeSource)
        {
            _predicate = Check.NotNull(predicate, nameof(predicate));
            Follow();
        }

        protected override IList<T> Make() => Source.Where(_predicate).ToList();
    }
}
