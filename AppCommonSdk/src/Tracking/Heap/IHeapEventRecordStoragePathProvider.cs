/*
 * Contract that exposes a single read-only file path where event records are stored.
 */
namespace App.Common.Sdk.Tracking.Heap
{
    public interface IHeapEventRecordStoragePathProvider
    {
        string FilePath { get; }
    }
}
