using System;

namespace Foundation.Common.Ipc
{
    /// <summary>
    /// A running server; disposing it stops receiving and waits for the message being handled.
    /// </summary>
    public interface IIpcServerInstance : IDisposable, IAsyncDisposable
    {
    }
}
