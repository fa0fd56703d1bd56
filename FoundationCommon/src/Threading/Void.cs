namespace Foundation.Common.Threading
{
    /// <summary>
    /// The result of a task that has none, e.g. <c>TaskCompletionSource&lt;Void&gt;</c>.
    /// </summary>
    public struct Void
    {
    }
}
