using Foundation.FileSystem.Storage;

namespace Foundation.Tracking.Abstraction
{
    /// <summary>
    /// Keeps the event records that are not sent yet.
    /// </summary>
    public interface IEventRecordStorage : IStorage<EventRecordStorageItem>
    {
    }
}
