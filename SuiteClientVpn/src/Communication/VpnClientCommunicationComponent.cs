using System;
using System.Linq;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Foundation.Rpc.Client;
using Suite.Client.Communication;
using Suite.Client.Vpn.Communication.Faults;

namespace Suite.Client.Vpn.Communication
{
    /// <summary>
    /// Represents the VPN communication component.
    /// </summary>
    internal sealed class VpnClientCommunicationComponent : ICompositionComponent
    {
        /// <summary>
        /// Registers exported and imported types.
        /// </summary>
        /// <param name="registrar">An instance of type <see cref="ICompositionRegistrar"/>.</param>
        public void Register(ICompositionRegistrar registrar)
        {
            // Appending to the container-scope collection lets the faults service be started with
            // the container and disposed with it.
            Check.NotNull(registrar, nameof(registrar));
            registrar.AppendToSingletonCollection<IContainerScopeService, VpnCommunicationFaultsService>(false, true);
        }
    }

    /// <summary>
    /// Contains extension methods that derive from <see cref="ICommunicationInvalidatedActions"/>.
    /// </summary>
    public static class VpnCommunicationInvalidatedActionsExtensions
    {
        /// <summary>
        /// Registers an action to invoke when communication is invalidated for the Vpn component
        /// <see cref="Suite.Common.Vpn.Communication.VpnCommunication.ComponentName"/>.
        /// </summary>
        /// <param name="communicationInvalidatedActions">
        /// The <see cref="ICommunicationInvalidatedActions"/> to register the action with.
        /// </param>
        /// <param name="invalidateAsyncFunc">
        /// The function to invoke to perform the invalidation.
        /// </param>
        /// <returns>
        /// An instance of an <see cref="IDisposable"/> to unregister the action.
        /// </returns>
        public static IDisposable RegisterVpnAction(this ICommunicationInvalidatedActions communicationInvalidatedActions,
            Func<System.Threading.Tasks.Task> invalidateAsyncFunc)
        {
            // Only the actions object is checked; the function is handed to RegisterAction as
            // given.
            Check.NotNull(communicationInvalidatedActions, nameof(communicationInvalidatedActions));
            // Ties the action to the VPN component name, so it runs only when VPN communication is
            // invalidated, not for other components.
            return communicationInvalidatedActions.RegisterAction(
                Suite.Common.Vpn.Communication.VpnCommunication.ComponentName, invalidateAsyncFunc);
        }
    }
}
