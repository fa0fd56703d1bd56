using Foundation.Rpc.Server;
using Suite.Common.Vpn.Communication;

namespace Suite.Service.Vpn.Communication
{
    /// <summary>
    /// Represents a component that handles communication with the VPN service.
    /// </summary>
    internal sealed class VpnCommunicationComponent : CommandQueryHandlersComponent
    {
        /// <summary>
        /// Gets the name of the component.
        /// </summary>
        protected override string ComponentName => VpnCommunication.ComponentName;
    }
}
