using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Foundation.Annotations;

namespace Foundation.Common.Extensions
{
    /// <summary>
    /// Extension methods over sequences.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Copies the sequence into a read-only collection.
        /// </summary>
        public static IReadOnlyCollection<T> ToReadOnlyCollection<T>([NotNull] this IEnumerable<T> source)
        {
            Check.NotNull(source, nameof(source));

            return new ReadOnlyCollection<T>(source.ToList());
        }

        /// <summary>
        /// Copies the sequence, expected to hold <paramref name="capacity"/> items, into a read-only collection.
        /// </summary>
        public static IReadOnlyCollection<T> ToReadOnlyCollection<T>([NotNull] this IEnumerable<T> source, int capacity)
        {
            Check.NotNull(source, nameof(source));

            var list = new List<T>(capacity);
            list.AddRange(source);
            return new ReadOnlyCollection<T>(list);
        }

        /// <summary>
        /// Copies the sequence, expected to hold <paramref name="count"/> items, into an array.
        /// </summary>
        public static T[] ToArray<T>([NotNull] this IEnumerable<T> source, int count)
        {
            Check.NotNull(source, nameof(source));

            var array = new T[count];
            var length = 0;
            foreach (var item in source)
            {
                if (length == array.Length)
                {
                    Array.Resize(ref array, Math.Max(4, array.Length * 2));
                }

                array[length++] = item;
            }

            if (length != array.Length)
            {
                Array.Resize(ref array, length);
            }

            return array;
        }

        /// <summary>
        /// Copies the sequence into a read-only list.
        /// </summary>
        public static IReadOnlyList<T> ToReadOnlyList<T>([NotNull] this IEnumerable<T> source)
        {
            Check.NotNull(source, nameof(source));

            return new ReadOnlyCollection<T>(source.ToList());
        }
        /// <summary>
        /// Copies the pairs into a read-only dictionary; a later pair replaces an earlier one with the same key.
        /// </summary>
        public static IReadOnlyDictionary<TKey, TValue> AsDictionary<TKey, TValue>([NotNull] this IEnumerable<KeyValuePair<TKey, TValue>> source)
        {
            return source.AsDictionary(pair => pair);
        }

        /// <summary>
        /// Turns each item into a key and value and copies them into a read-only dictionary; a later
        /// item replaces an earlier one with the same key.
        /// </summary>
        public static IReadOnlyDictionary<TKey, TValue> AsDictionary<T, TKey, TValue>([NotNull] this IEnumerable<T> source, [NotNull] Func<T, KeyValuePair<TKey, TValue>> selector)
        {
            Check.NotNull(source, nameof(source));
            Check.NotNull(selector, nameof(selector));

            var dictionary = new Dictionary<TKey, TValue>();
            foreach (var item in source)
            {
                var pair = selector(item);
                dictionary[pair.Key] = pair.Value;
            }

            return new ReadOnlyDictionary<TKey, TValue>(dictionary);
        }

        /// <summary>
        /// Gets whether the sequence has no items.
        /// </summary>
        public static bool IsEmpty<T>([NotNull] this IEnumerable<T> source)
        {
            Check.NotNull(source, nameof(source));

            switch (source)
            {
                case ICollection<T> collection:
                    return collection.Count == 0;
                case IReadOnlyCollection<T> collection:
                    return collection.Count == 0;
                default:
                    return !source.Any();
            }
        }

        /// <summary>
        /// Gets whether the sequence is <see langword="null"/> or has no items.
        /// </summary>
        public static bool IsNullOrEmpty([CanBeNull] this IEnumerable? source)
        {
            switch (source)
            {
                case null:
                    return true;
                case ICollection collection:
                    return collection.Count == 0;
            }

            var enumerator = source.GetEnumerator();
            try
            {
                return !enumerator.MoveNext();
            }
            finally
            {
                (enumerator as IDisposable)?.Dispose();
            }
        }

        /// <summary>
        /// Combines the hash codes of the items, in order, so that sequences with equal items in the
        /// same order give the same hash code.
        /// </summary>
        public static int GetContentsHashCode<T>([NotNull] this IEnumerable<T> source)
        {
            Check.NotNull(source, nameof(source));

            var comparer = EqualityComparer<T>.Default;
            unchecked
            {
                var hash = 17;
                foreach (var item in source)
                    hash = hash * 31 + (item == null ? 0 : comparer.GetHashCode(item));
                return hash;
            }
        }

        /// <summary>
        /// Gets an item of the list chosen at random.
        /// </summary>
        /// <exception cref="InvalidOperationException">The list is empty.</exception>
        public static T GetRandomElement<T>([NotNull] this IReadOnlyList<T> source)
        {
            Check.NotNull(source, nameof(source));

            if (source.Count == 0)
                throw new InvalidOperationException("The sequence contains no elements.");

            return source[SharedRandom.Next(source.Count)];
        }

        /// <summary>
        /// Gets the items of the sequence in a random order.
        /// </summary>
        public static IEnumerable<T> Shuffle<T>([NotNull] this IEnumerable<T> source)
        {
            Check.NotNull(source, nameof(source));

            var items = source.ToArray();
            for (var i = items.Length - 1; i > 0; i--)
            {
                var j = SharedRandom.Next(i + 1);
                (items[i], items[j]) = (items[j], items[i]);
            }

            return items;
        }

        /// <summary>
        /// Disposes every item of the sequence, even when one of them throws; the exceptions are
        /// thrown together afterwards.
        /// </summary>
        public static void DisposeAll<T>([NotNull] this IEnumerable<T> source)
            where T : IDisposable
        {
            Check.NotNull(source, nameof(source));

            List<Exception>? errors = null;
            foreach (var item in source.ToArray())
            {
                try
                {
                    item?.Dispose();
                }
                catch (Exception e)
                {
                    (errors ??= new List<Exception>()).Add(e);
                }
            }

            if (errors != null)
                throw new AggregateException(errors);
        }

        /// <summary>
        /// A random source shared by the extension methods; <see cref="Random"/> is not thread-safe, so it is locked.
        /// </summary>
        private static class SharedRandom
        {
            private static readonly Random Random = new Random();

            public static int Next(int maxValue)
            {
                lock (Random)
                    return Random.Next(maxValue);
            }
        }
    }
}
