/*
 * Registers the client's RPC communication services: a heartbeat service is appended to the
 * container-scope service collection, and an elevation channel is registered as a singleton.
 */
using System.Runtime.CompilerServices;
using Foundation.Composition;
using Foundation.Rpc.Client;
using Suite.Client.Communication.Elevation;

namespace Suite.Client.Communication
{
    internal sealed class ClientCommunicationComponent : RpcClientComponent
    {
        protected override void OnRegister(ICompositionRegistrar registrar)
        {
            registrar.AppendToSingletonCollection<IContainerScopeService, HeartbeatService>(false, true);
            // Resolutions of IServiceManagement go through ElevationCommandQueryDecorator, which
            // wraps the registered implementation.
            registrar.RegisterSingletonDecorator<IServiceManagement, ElevationCommandQueryDecorator>(false, true);
            registrar.RegisterSingleton<ElevationCommandQueryChannel>(false);
        }
    }
}
