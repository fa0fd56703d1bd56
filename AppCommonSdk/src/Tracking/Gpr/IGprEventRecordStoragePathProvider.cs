/*
 * Contract that exposes one read-only file path for storing this tracker's event records.
 */
namespace App.Common.Sdk.Tracking.Gpr
{
    public interface IGprEventRecordStoragePathProvider
    {
        string FilePath { get; }
    }
}
