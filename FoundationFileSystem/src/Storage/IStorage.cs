using System;
using System.Collections.Generic;

namespace Foundation.FileSystem.Storage
{
    /// <summary>
    /// Keeps a list of items in a file between runs.
    /// </summary>
    public interface IStorage<T>
    {
        /// <summary>
        /// The items last saved; none when nothing was saved or the file cannot be read.
        /// </summary>
        IReadOnlyCollection<T> Load();

        /// <summary>
        /// Saves the items the provider gives; it may be called later than this call, to save the
        /// items as they are then.
        /// </summary>
        void Save(Func<IReadOnlyCollection<T>> itemsProvider);
    }
}
