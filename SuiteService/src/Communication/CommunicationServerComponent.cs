/*
 * Gathers the service's RPC setup into one composition component: the common RPC and server
 * components come first, then a nested handlers component. That nested component adds the WCF host
 * loader and the client-connection relay to the container-scope service collection, registers the
 * relay as the suite's IServiceClientCommunicationInfo, and then lets the base class register the
 * command and query handlers.
 */
using System.Collections.Generic;
using Foundation.Composition;
using Foundation.Rpc.Server;
using Suite.Common;
using Suite.Common.Communication;

namespace Suite.Service.Communication;

internal sealed class CommunicationServerComponent : AggregatedComponent
{
    protected override IEnumerable<ICompositionComponent> EnumerateComponents()
    {
        yield return new RpcCommonComponent();
        yield return new RpcServerComponent();
        yield return new ServicesServerCommandQueryHandlersComponent();
    }

    private sealed class ServicesServerCommandQueryHandlersComponent : CommandQueryHandlersComponent
    {
        protected override string ComponentName => RootCommunication.ComponentName;

        protected override void OnRegister(ICompositionRegistrar registrar)
        {
            // Both scope services are appended with duplicate registration refused, and this
            // happens before the base registration runs.
            registrar.AppendToSingletonCollection<IContainerScopeService, WcfHostLoader>(canDuplicateRegistration: false);
            registrar.AppendToSingletonCollection<IContainerScopeService, ServiceClientCommunicationInfo>(canDuplicateRegistration: false);

            registrar.RegisterSingleton<IServiceClientCommunicationInfo, ServiceClientCommunicationInfo>(canOverrideRegistration: false);

            base.OnRegister(registrar);
        }
    }
}
