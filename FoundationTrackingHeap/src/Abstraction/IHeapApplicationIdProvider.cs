namespace Foundation.Tracking.Heap.Abstraction;

/// <summary>
/// Provides the Heap Application ID.
/// </summary>
public interface IHeapApplicationIdProvider
{
    /// <summary>
    ///     Gets the recommended application ID for your app.
    /// </summary>
    string GetAppId();
}
