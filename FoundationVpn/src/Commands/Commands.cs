using System.Threading.Tasks;
using Foundation.Common;

namespace Foundation.Vpn.Commands
{
    public interface IVpnConnectCommand
    {
        /// <summary>
        /// Connects with the protocol to the location (a location code; empty for the fastest).
        /// </summary>
        Task ConnectToAsync(string protocol, string location, Reason reason);
    }

    public interface IVpnDisconnectCommand
    {
        Task DisconnectAsync(Reason reason);
    }
}
