/*
 * Binds the generic save-optimizing storage decorator to event record items, handing the wrapped
 * storage to the base.
 */
using Foundation.FileSystem.Storage;

namespace Foundation.Tracking.Abstraction
{
    public abstract class EventRecordStorageSaveOptimizerBase : StorageSaveOptimizerBase<EventRecordStorageItem>, IEventRecordStorage
    {
        protected EventRecordStorageSaveOptimizerBase(IEventRecordStorage decoratee) : base(decoratee) { }
    }
}
