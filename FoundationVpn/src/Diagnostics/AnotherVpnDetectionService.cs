using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace Foundation.Vpn.Diagnostics
{
    /// <summary>
    /// Finds tunnels of other VPN products that are connected now.
    /// </summary>
    public interface IAnotherVpnDetectionService
    {
        IEnumerable<NetworkInterface> EnumerateConnectedVpnProducts();
    }

    /// <summary>
    /// Takes every tunnel or point-to-point adapter that is up, except the ones whose name is in
    /// OwnAdapterNames, as another product's VPN.
    /// </summary>
    public sealed class AnotherVpnDetectionService : IAnotherVpnDetectionService
    {
        public ICollection<string> OwnAdapterNames { get; } = new List<string>();

        public IEnumerable<NetworkInterface> EnumerateConnectedVpnProducts()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(adapter => adapter.OperationalStatus == OperationalStatus.Up)
                .Where(adapter => adapter.NetworkInterfaceType == NetworkInterfaceType.Tunnel || adapter.NetworkInterfaceType == NetworkInterfaceType.Ppp)
                .Where(adapter => !OwnAdapterNames.Contains(adapter.Name) && !OwnAdapterNames.Contains(adapter.Description));
        }
    }
}
