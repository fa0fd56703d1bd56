// Stand-in for the WireGuard tunnel library's adapter (Foundation.Vpn.WireGuard.Tunnel.Adapter):
// opens the network interface of that name and reports its byte counters as those of one peer.
using System;
using System.ComponentModel;
using System.Linq;
using System.Net.NetworkInformation;

namespace Foundation.Vpn.WireGuard.Tunnel
{
    public sealed class Adapter : IDisposable
    {
        private const int ErrorFileNotFound = 2;
        private NetworkInterface networkInterface;

        /// <summary>
        /// Opens the adapter; throws Win32Exception when there is no network interface of that name.
        /// </summary>
        public Adapter(string name)
        {
            networkInterface = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(i => i.Name == name)
                               ?? throw new Win32Exception(ErrorFileNotFound, "The adapter '" + name + "' does not exist.");
        }

        public bool IsInvalidOrClosed => networkInterface == null;

        public Configuration GetConfiguration()
        {
            var current = networkInterface ?? throw new Win32Exception(ErrorFileNotFound, "The adapter is closed.");

            IPv4InterfaceStatistics statistics;
            try
            {
                statistics = current.GetIPv4Statistics();
            }
            catch (NetworkInformationException exception)
            {
                throw new Win32Exception(exception.ErrorCode, exception.Message);
            }

            return new Configuration(new[] { new Peer((ulong)statistics.BytesReceived, (ulong)statistics.BytesSent) });
        }

        public void Dispose()
        {
            networkInterface = null;
        }
    }

    public sealed class Configuration
    {
        public Configuration(Peer[] peers)
        {
            Peers = peers;
        }

        public Peer[] Peers { get; }
    }

    public sealed class Peer
    {
        public Peer(ulong rxBytes, ulong txBytes)
        {
            RxBytes = rxBytes;
            TxBytes = txBytes;
        }

        public ulong RxBytes { get; }

        public ulong TxBytes { get; }
    }
}
