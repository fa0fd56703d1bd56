/*
 * Forwards client connection changes from the RPC server's connection info to the suite's own
 * ClientConnectionChanged event, passing the same bool payload with this object as the sender. The
 * handler is attached in Initialize and detached in Dispose, so events are forwarded only between
 * those two calls and Initialize must run before any change is reported.
 */
using System;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Rpc.Server;

namespace Suite.Service.Communication;

internal class ServiceClientCommunicationInfo : IServiceClientCommunicationInfo, IContainerScopeService, IDisposable
{
    private readonly Foundation.Rpc.Server.IServiceClientCommunicationInfo ClientCommunicationInfo;
    public ServiceClientCommunicationInfo(Foundation.Rpc.Server.IServiceClientCommunicationInfo serviceClientCommunicationInfo)
    {
        ClientCommunicationInfo = Check.NotNull(serviceClientCommunicationInfo, nameof(serviceClientCommunicationInfo));
    }
    public event EventHandler<ValueEventArgs<bool>>? ClientConnectionChanged;

    /// <inheritdoc />
    public void Initialize()
    {
        ClientCommunicationInfo.ClientConnectionChanged += HandleClientConnectionChanged;
    }

    /// <inheritdoc />
    public void Dispose()
    {
        ClientCommunicationInfo.ClientConnectionChanged -= HandleClientConnectionChanged;
    }

    private void HandleClientConnectionChanged(object? sender, ValueEventArgs<bool> e)
    {
        ClientConnectionChanged.SafeInvoke(this, e);
    }
}
