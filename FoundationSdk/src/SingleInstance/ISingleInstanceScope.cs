using System;

namespace Foundation.Sdk.SingleInstance
{
    /// <summary>
    /// Held by the one running instance for as long as it runs; tells of second launches and
    /// releases the instance limit when disposed.
    /// </summary>
    public interface ISingleInstanceScope : INotifySecondInstance, IAsyncDisposable, IDisposable
    {
    }
}
