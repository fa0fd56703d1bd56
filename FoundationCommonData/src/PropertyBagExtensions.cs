using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Foundation.Annotations;
using Foundation.Common.Extensions;
using Newtonsoft.Json;

namespace Foundation.Common.Data
{
    /// <summary>
    /// Provides a set of static methods for querying objects of this kind.
    /// </summary>
    public static class PropertyBagExtensions
    {
        #region Methods: Public

        /// <summary>
        /// Merges two sequences of key-value pairs.
        /// </summary>
        /// <param name="destination">The first sequence of key-value pairs. Must be not null.</param>
        /// <param name="source">The second sequence of key-value pairs.</param>
        /// <returns>An <see cref="ImmutableDictionary{TKey,TValue}"/> object that contains key-value pairs from the specified sequences.</returns>
        public static ImmutableDictionary<string, object> Merge(this IReadOnlyDictionary<string, object> destination, IEnumerable<KeyValuePair<string, object>> source)
        {
            // Overwriting is the default, so for a key present in both, the value from source
            // wins.
            return Merge(destination, source, true);
        }

        /// <summary>
        /// Merges two sequences of key-value pairs.
        /// </summary>
        /// <param name="destination">The first sequence of key-value pairs. Must be not null.</param>
        /// <param name="source">The second sequence of key-value pairs.</param>
        /// <param name="overwrite">An indication whether the values of the first sequence should be overwritten with the value of the second sequence.</param>
        /// <returns>An <see cref="ImmutableDictionary{TKey,TValue}"/> object that contains key-value pairs from the specified sequences.</returns>
        public static ImmutableDictionary<string, object> Merge(this IReadOnlyDictionary<string, object> destination, [AllowNull] IEnumerable<KeyValuePair<string, object>> source, bool overwrite)
        {
            // Only the destination is required. A null source is a valid input and is handled
            // below.
            Check.NotNull(destination, nameof(destination));

            // Take a copy of the destination dictionary, creating an ImmutableDictionary object if required.
            ImmutableDictionary<string, object>.Builder builder;
            // A null source adds nothing, so no builder is created in that case.
            switch (source)
            {
                case null:
                    // An ImmutableDictionary destination is returned as the same instance, not a
                    // copy. Any other dictionary is converted once.
                    return destination is ImmutableDictionary<string, object> d
                        ? d
                        : destination.ToImmutableDictionary();
                default:
                    // The builder starts with every destination entry, so keys missing from source
                    // are always kept.
                    builder = ImmutableDictionary.CreateBuilder<string, object>();
                    builder.AddRange(destination);
                    break;
            }

            foreach (var (key, value) in source)
            {
                // We don't overwrite if the key exists and overwriting is not desired.
                if (overwrite || !destination.ContainsKey(key))
                {
                    builder[key] = value;
                }
            }

            // The result is a new dictionary. The destination itself is never modified.
            return builder.ToImmutable();
        }

        /// <summary>
        /// Merges the two read-only dictionaries.
        /// </summary>
        /// <param name="destination">The first read-only dictionary. Must be not null.</param>
        /// <param name="source">The second read-only dictionary.</param>
        /// <param name="mergeFunc">
        /// The merge function that is used to merge the value of entries with the same name in both dictionaries.
        /// The first parameter is the entry name, the second parameter is the value in the destination dictionary, the third parameter is the value in the source dictionary.
        /// Must be not null.
        /// </param>
        /// <returns>
        /// If the source parameter is not null, an <see cref="ImmutableDictionary{TKey,TValue}"/> object that contains all entries of both dictionaries,
        /// where the values of entries that exist in both dictionaries are merged using the merge function.
        /// Otherwise, the destination dictionary itself if it is an <see cref="ImmutableDictionary{TKey,TValue}" /> object,
        /// or an <see cref="ImmutableDictionary{TKey,TValue}" /> object that contains all entries from the destination dictionary.
        /// </returns>
        public static IReadOnlyDictionary<string, object> Merge(this IReadOnlyDictionary<string, object> destination, IReadOnlyDictionary<string, object> source, Func<string, object, object, object> mergeFunc)
        {
            // A null source is allowed here too. It returns the destination unchanged, and
            // mergeFunc is not called.
            Check.NotNull(destination, nameof(destination));
            Check.NotNull(mergeFunc, nameof(mergeFunc));

            // Take a copy of the destination dictionary, creating an ImmutableDictionary object if required.
            ImmutableDictionary<string, object>.Builder builder;
            switch (source)
            {
                case null:
                    // As in the other overload, an ImmutableDictionary destination comes back as
                    // the same instance.
                    return destination is ImmutableDictionary<string, object> d
                        ? d
                        : destination.ToImmutableDictionary();
                default:
                    builder = ImmutableDictionary.CreateBuilder<string, object>();
                    builder.AddRange(destination);
                    break;
            }

            foreach (var (key, value) in source)
            {
                var mergedValue = value;
                // mergeFunc runs only for keys found in the destination. Keys found only in source
                // are taken as they are.
                if (destination.TryGetValue(key, out var destinationValue))
                {
                    // mergeFunc always receives the original destination value, never a value
                    // merged earlier. For example, destination a=1 and merged values 1+2 give a=3.
                    mergedValue = mergeFunc(key, destinationValue, mergedValue);
                }

                // Keys in both dictionaries are replaced by the merged result. Keys in source only
                // are added.
                builder[key] = mergedValue;
            }

            return builder.ToImmutable();
        }

        /// <summary>
        /// Inspects the specified sequence of key-value pairs using the specified inspector.
        /// </summary>
        /// <param name="source">The sequence of key-value pairs which should be inspected. Must be not null.</param>
        /// <param name="inspector">The object inspector to be used. Must be not null.</param>
        public static void Inspect(this IEnumerable<KeyValuePair<string, object>> source, IObjectInspector inspector)
        {
            Check.NotNull(source, nameof(source));
            Check.NotNull(inspector, nameof(inspector));

            // Both arguments are checked first, so the inspection never starts on a null argument.
            ObjectIntrospection.InspectPropertyBag(source, inspector);
        }

        /// <summary>
        /// Converts the specified sequence of key-value pairs to JSON.
        /// </summary>
        /// <param name="source">The sequence of key-value pairs to convert. Must be not not null.</param>
        /// <returns>A JSON string that represents the specified sequence of key-value pairs.</returns>
        public static string ToJson(this IEnumerable<KeyValuePair<string, object>> source)
        {
            // The default output is compact, and null values are written.
            return ToJson(source, false);
        }

        /// <summary>
        /// Converts the specified sequence of key-value pairs to JSON.
        /// </summary>
        /// <param name="source">The sequence of key-value pairs to convert. Must be not not null.</param>
        /// <param name="prettyPrint">An indication whether the produced JSON string should be formatted for better readability.</param>
        /// <returns>A JSON string that represents the specified sequence of key-value pairs.</returns>
        public static string ToJson(this IEnumerable<KeyValuePair<string, object>> source, bool prettyPrint)
        {
            // Null values are kept unless they are skipped explicitly.
            return ToJson(source, prettyPrint, false);
        }

        /// <summary>
        /// Converts the specified sequence of key-value pairs to JSON.
        /// </summary>
        /// <param name="source">The sequence of key-value pairs to convert. Must be not not null.</param>
        /// <param name="prettyPrint">An indication whether the produced JSON string should be formatted for better readability.</param>
        /// <param name="skipNullValues">An indication whether <see langword="null"/> values should be skipped.</param>
        /// <returns>A JSON string that represents the specified sequence of key-value pairs.</returns>
        public static string ToJson(this IEnumerable<KeyValuePair<string, object>> source, bool prettyPrint, bool skipNullValues)
        {
            Check.NotNull(source, nameof(source));

            var buffer = new System.Text.StringBuilder();
            var formatting = prettyPrint ? Formatting.Indented : Formatting.None;

            // The invariant culture keeps numbers and dates formatted the same on every machine.
            // The writer's Formatting is set before anything is written.
            using (var jsonWriter = new JsonTextWriter(new StringWriter(buffer, System.Globalization.CultureInfo.InvariantCulture))
                   {
                       Formatting = formatting
                   })
            {
                // The object start is written before the properties, so the JsonBuilder writes
                // them as members of one JSON object. An empty source gives "{}".
                jsonWriter.WriteStartObject();
                ObjectIntrospection.InspectPropertyBag(source, new JsonBuilder(jsonWriter, skipNullValues));
                jsonWriter.WriteEndObject();
            }

            // The buffer is read only after the writer is disposed, which flushes and closes the
            // object.
            return buffer.ToString();
        }

        #endregion
    }
}
