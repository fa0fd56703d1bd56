/*
 * Binds the generic file-system storage to event record items and reports Encrypted as false to
 * the base, which handles all reading and writing.
 */
using System.IO.Abstractions;
using Foundation.FileSystem.Storage;
using Microsoft.Extensions.Logging;

namespace Foundation.Tracking.Abstraction
{
    public abstract class EventRecordStorageBase : StorageBase<EventRecordStorageItem>, IEventRecordStorage
    {
        protected EventRecordStorageBase(ILogger<EventRecordStorageBase> logger, IFileSystem fileSystem)
            : base(logger, fileSystem) { }

        protected override bool Encrypted => false;
    }
}
