using System;
using System.Linq;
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

        /// <summary>
        /// As <see cref="Select{TIn, TOut}(IObservableReadOnlyCollection{TIn}, Func{TIn, TOut}, Action{TOut})"/>;
        /// with <paramref name="disposeSource"/>, disposing the list also disposes <paramref name="source"/>
        /// (a collection made for it alone, such as an earlier step of a chain).
        /// </summary>
        public static IObservableReadOnlyCollection<TOut> Select<TIn, TOut>(
            [NotNull] this IObservableReadOnlyCollection<TIn> source,
            [NotNull] Func<TIn, TOut> selector,
            [NotNull] Action<TOut> onRemoved,
            bool disposeSource)
        {
            Check.NotNull(onRemoved, nameof(onRemoved));

            return new TransformingObservableList<TIn, TOut>(source, selector, (sourceItem, item) => onRemoved(item), disposeSource);
        }
    
        /// <summary>
        /// Creates a list that follows <paramref name="source"/>, holding, in its order, the items
        /// that pass <paramref name="predicate"/>.
        /// </summary>
        public static IObservableReadOnlyCollection<T> Filter<T>(
            [NotNull] this IObservableReadOnlyCollection<T> source,
            [NotNull] Func<T, bool> predicate)
        {
            return new FilteringObservableList<T>(source, predicate);
        }

        /// <summary>
        /// Creates a list that follows <paramref name="source"/>, holding its items in ascending
        /// order of their keys. With <paramref name="disposeSource"/>, disposing the list also
        /// disposes <paramref name="source"/> (a collection made for it alone, such as an earlier
        /// step of a chain).
        /// </summary>
        public static IObservableReadOnlyCollection<T> OrderBy<T, TKey>(
            [NotNull] this IObservableReadOnlyCollection<T> source,
            [NotNull] Func<T, TKey> keySelector,
            bool disposeSource)
        {
            return new SortingObservableList<T, TKey>(source, keySelector, false, disposeSource);
        }

        /// <summary>
        /// Creates a list that follows <paramref name="source"/>, holding its items in descending
        /// order of their keys.
        /// </summary>
        public static IObservableReadOnlyCollection<T> OrderByDescending<T, TKey>(
            [NotNull] this IObservableReadOnlyCollection<T> source,
            [NotNull] Func<T, TKey> keySelector)
        {
            return new SortingObservableList<T, TKey>(source, keySelector, true);
        }

        /// <summary>
        /// Creates a list that follows <paramref name="source"/>, holding the item made by
        /// <paramref name="groupSelector"/> for each group of its items with one key, in the order
        /// the keys first appear; <paramref name="onRemoved"/> is called for each made item that
        /// leaves the list. With <paramref name="disposeSource"/>, disposing the list also disposes
        /// <paramref name="source"/>.
        /// </summary>
        public static IObservableReadOnlyCollection<TGroup> GroupBy<T, TKey, TGroup>(
            [NotNull] this IObservableReadOnlyCollection<T> source,
            [NotNull] Func<T, TKey> keySelector,
            [NotNull] Func<IGrouping<TKey, T>, TGroup> groupSelector,
            [NotNull] Action<TGroup> onRemoved,
            bool disposeSource)
        {
            return new GroupingObservableList<T, TKey, TGroup>(source, keySelector, groupSelector, onRemoved, disposeSource);
        }
    }
}
