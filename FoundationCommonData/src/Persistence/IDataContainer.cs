using System;

namespace Foundation.Common.Data.Persistence
{
    /// <summary>
    /// A named store of values and child containers that can be read and written.
    /// </summary>
    public interface IDataContainer : IDataContainerReader
    {
        /// <summary>
        /// Occurs when a value of the container has changed.
        /// </summary>
        event EventHandler ValueChanged;

        /// <summary>
        /// Gets whether the container refuses writes.
        /// </summary>
        bool IsReadOnly { get; }

        /// <summary>
        /// Writes <paramref name="value"/> under <paramref name="key"/>; <see langword="null"/> removes the value.
        /// </summary>
        void Write(string key, object? value);

        /// <summary>
        /// Opens (creating when needed) the child container with the given name.
        /// </summary>
        IDataContainer Open(string container);
    }
}
