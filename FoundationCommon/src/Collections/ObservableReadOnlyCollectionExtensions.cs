using System;
using Foundation.Annotations;

namespace Foundation.Common.Collections
{
    /// <summary>
    /// Extension methods over observable read-only collections.
    /// </summary>
    public static class ObservableReadOnlyCollectionExtensions
    {
        /// <summary>
        /// Creates a list that follows <paramref name="source"/>, holding the item made by
        /// <paramref name="selector"/> for each source item; <paramref name="onRemoved"/> is called
        /// for each made item that leaves the list.
        /// </summary>
        public static IObservableReadOnlyCollection<TOut> Select<TIn, TOut>(
            [NotNull] this IObservableReadOnlyCollection<TIn> source,
            [NotNull] Func<TIn, TOut> selector,
            [NotNull] Action<TOut> onRemoved)
        {
            Check.NotNull(onRemoved, nameof(onRemoved));

            return new TransformingObservableList<TIn, TOut>(source, selector, (sourceItem, item) => onRemoved(item));
        }
    }
}
