/*
 * Stores a value in the container as the object itself, with no serialization of its own. Reads go
 * through the container's generic TryRead, and writes pass the value straight to Write, so any
 * conversion to and from T is left to the container.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Foundation.Annotations;
using Foundation.Common.Reflection;
using Foundation.Common.Serialization;

namespace Foundation.Common.Data.Persistence
{
    [DebuggerDisplay("{Value}")]
    internal sealed class GenericValuable<T> : DataContainerValuable<T>
    {
        public GenericValuable(IDataContainer container, string key, T defaultValue, IEqualityComparer<T> comparer) :
            base(container, key, defaultValue, comparer)
        {
        }

        protected override bool TryReadValue(IDataContainer container, string key, [MaybeNullWhen(false)] out T value)
        {
            // The outcome of this read is exactly the container's outcome, whether a hit, a miss
            // or an exception.
            return container.TryRead(key, out value);
        }

        protected override void WriteValue(IDataContainer container, string key, T value)
        {
            container.Write(key, value);
        }
    } // class GenericValuable
} // namespace Foundation.Common.Data.Persistence
