using System.Collections.Generic;
using System.IO;

namespace Foundation.Tracking
{
    /// <summary>
    /// The folders that transient tracking data is read from.
    /// </summary>
    public interface ITransientStorageReaderPathsProvider
    {
        IEnumerable<DirectoryInfo> ConsumerPaths { get; }
    }

    /// <summary>
    /// The folder that transient tracking data is written to.
    /// </summary>
    public interface ITransientStorageWriterPathProvider
    {
        DirectoryInfo StoragePath { get; }
    }
}
