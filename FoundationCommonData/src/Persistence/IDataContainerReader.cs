using System;
using System.Diagnostics.CodeAnalysis;

namespace Foundation.Common.Data.Persistence
{
    /// <summary>
    /// A named store of values and child containers that can be read.
    /// </summary>
    public interface IDataContainerReader : IDisposable
    {
        /// <summary>
        /// Tries to read the value stored under <paramref name="key"/> as <paramref name="targetType"/>.
        /// </summary>
        /// <returns><see langword="true"/> if the value exists and could be converted.</returns>
        bool TryRead(string key, Type targetType, [MaybeNullWhen(false)] out object value);

        /// <summary>
        /// Opens the child container with the given name for reading.
        /// </summary>
        IDataContainer OpenReadOnly(string container);
    }
}
