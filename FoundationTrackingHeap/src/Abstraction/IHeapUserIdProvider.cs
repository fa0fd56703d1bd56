namespace Foundation.Tracking.Heap.Abstraction;

/// <summary>
/// Provides the user ID for Heap's custom identity.
/// </summary>
public interface IHeapUserIdProvider
{
    /// <summary>
    ///     Gets the recommended user ID for your app.
    /// </summary>
    /// <returns>UserId</returns>
    string GetUserId();
}
