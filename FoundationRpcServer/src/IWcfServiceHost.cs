using System;

namespace Foundation.Rpc.Server
{
    /// <summary>
    /// An open host of the command/query channel; disposing it closes the host.
    /// </summary>
    public interface IWcfServiceHost : IDisposable, IAsyncDisposable
    {
    }
}
