using System;
using Foundation.Composition;

namespace Foundation.Rpc.Server
{
    /// <summary>
    /// A service that registers callbacks and sends them when its source changes. Found by
    /// <see cref="CommandQueryHandlersComponent"/> in its assembly and started with the container
    /// scope; disposing it ends its registrations.
    /// </summary>
    public interface ICallbackService : IContainerScopeService, IDisposable
    {
    }
}
