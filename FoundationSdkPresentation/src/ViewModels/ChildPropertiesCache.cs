/*
 * Caches, per type, the instance properties (public and non-public) that carry ChildAttribute, so
 * the reflection scan runs once per type.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Foundation.Annotations;

namespace Foundation.Sdk.Presentation.ViewModels
{
    internal static class ChildPropertiesCache
    {
        private static readonly ConcurrentDictionary<Type, IReadOnlyCollection<PropertyInfo>> ChildPropertyInfosCache = new ConcurrentDictionary<Type, IReadOnlyCollection<PropertyInfo>>();

        public static IEnumerable<PropertyInfo> GetChildProperties(Type type)
        {
            Check.NotNull(type, nameof(type));

            // Under concurrent first calls the factory may run more than once, but only one list
            // is kept. The result is a materialized list, so later callers don't re-read
            // attributes.
            return ChildPropertyInfosCache.GetOrAdd(type, _ => type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(p => p.GetCustomAttribute<ChildAttribute>() != null).ToList());
        }
    }
}
