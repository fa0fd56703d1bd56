using System.Threading.Tasks;
using Foundation.Common;

namespace Suite.Client.Vpn.Connection
{
    /// <summary>
    /// Describes an interface that control the VPN connection.
    /// </summary>
    public interface IConnectionService
    {
        /// <summary>
        /// Asynchronously connects to a VPN service using a best location.
        /// </summary>
        /// <param name="reason">
        /// The reason for requesting connection to VPN service.
        /// </param>
        /// <returns></returns>
        Task ConnectAsync(Reason reason);

        /// <summary>
        /// Asynchronously connects to a VPN service using the specified location code.
        /// </summary>
        /// <param name="location">
        /// The location code that corresponding to VPN server to connect.
        /// If the value is <c>null</c>, the service is connected using the best location code.
        /// </param>
        /// <param name="reason">
        /// The reason for requesting connection to VPN service.
        /// </param>
        /// <returns></returns>
        Task ConnectAsync(string location, Reason reason);

        /// <summary>
        /// Asynchronously disconnects from a VPN service.
        /// </summary>
        /// <param name="reason">
        /// The reason for requesting disconnection of VPN service.
        /// </param>
        /// <returns></returns>
        Task DisconnectAsync(Reason reason);
    }
}
