using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Sdk.Composition;
using Suite.Client.Vpn.Communication;
using Suite.Client.Vpn.Communication.Faults;

namespace Suite.Client.Vpn.Connection
{
    /// <summary>
    /// Represents the VPN connection component; the presentation module's scan finds it by its
    /// part name.
    /// </summary>
    [ExtensionModule("Suite.Client.Presentation")]
    public sealed class VpnConnectionComponent : ICompositionComponent
    {
        /// <summary>
        /// Registers exported and imported types.
        /// </summary>
        /// <param name="registrar">An instance of type <see cref="ICompositionRegistrar"/>.</param>
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));
            // One ConnectionService singleton serves both IConnectionService and
            // IConnectionStateInfo.
            registrar.RegisterSingleton<IConnectionService, IConnectionStateInfo, ConnectionService>(false);
            // Registered after the base service so IConnectionService resolves to the decorator
            // wrapping it; IConnectionStateInfo still resolves to the undecorated instance.
            registrar.RegisterSingletonDecorator<IConnectionService, NotifyConnectionServiceDecorator>(false, true);
            // The same mediator instance is exposed as IConnectionNotify and as itself, so the
            // decorator raises events on the object listeners subscribe to.
            registrar.RegisterSingleton<IConnectionNotify, ConnectionNotifyMediator, ConnectionNotifyMediator>(false);
            registrar.RegisterSingleton<IConnectionHealthStatus, ConnectionHealthStatus>(false);
            registrar.RegisterSingleton<IConnectLocationResolver, ConnectLocationResolver>(false);
        }
    }
}
