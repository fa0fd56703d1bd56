/*
 * Fluent helpers that add or overwrite entries in an ActionPropertiesBuilder and return the same
 * instance so calls can be chained. The other AddOrUpdate overloads end up in the key/value
 * overload, which assigns through the indexer. The key-only overloads store null, which Build
 * later renders as a bare key.
 */
using Foundation.Annotations;
using Foundation.Common.Extensions;
using System.Collections.Generic;

namespace Foundation.Installer.Common
{
    public static class ActionPropertiesBuilderExtensions
    {
        public static ActionPropertiesBuilder CreateBuilder(this IEnumerable<KeyValuePair<string, object>> enumerable)
        {
            Check.NotNull(enumerable, nameof(enumerable));

            return ActionPropertiesBuilder.Create(enumerable);
        }

        public static ActionPropertiesBuilder AddOrUpdate(this ActionPropertiesBuilder builder, string key)
            => AddOrUpdate(builder, key, value: null);

        public static ActionPropertiesBuilder AddOrUpdate(this ActionPropertiesBuilder builder, string key, object? value)
        {
            Check.NotNull(builder, nameof(builder));

            // Indexer assignment replaces an existing key rather than throwing, while a null key
            // makes the dictionary throw.
            builder[key] = value;
            return builder;
        }

        public static ActionPropertiesBuilder AddOrUpdate(
            this ActionPropertiesBuilder builder,
            KeyValuePair<string, object> pair)
        {
            Check.NotNull(builder, nameof(builder));

            var (key, value) = pair;
            return AddOrUpdate(builder, key, value);
        }

        public static ActionPropertiesBuilder AddOrUpdate(
            this ActionPropertiesBuilder builder,
            IEnumerable<KeyValuePair<string, object>> enumerable)
        {
            Check.NotNull(builder, nameof(builder));
            Check.NotNull(enumerable, nameof(enumerable));

            // Pairs are applied in enumeration order, so for a repeated key the last value wins.
            foreach (var pair in enumerable)
            {
                AddOrUpdate(builder, pair);
            }
            return builder;
        }

        /// <summary>
        /// Each key is stored with a null value, so ["A","B"] renders as "A,B," when built.
        /// </summary>
        public static ActionPropertiesBuilder AddOrUpdate(this ActionPropertiesBuilder builder, IEnumerable<string> keys)
        {
            Check.NotNull(builder, nameof(builder));
            Check.NotNull(keys, nameof(keys));

            foreach (var key in keys)
            {
                AddOrUpdate(builder, key);
            }
            return builder;
        }
    }
}
