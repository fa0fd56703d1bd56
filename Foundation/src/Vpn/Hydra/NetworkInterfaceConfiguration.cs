using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Common.Networking;

namespace Foundation.Vpn.Hydra
{
    /// <summary>
    /// Addresses a tunnel adapter is set up with: its own, the far end's, and the mask.
    /// </summary>
    internal readonly record struct NetworkInterfaceConfigurationValues(bool DhcpEnabled, IPAddress LocalAddress, IPAddress RemoteAddress, IPAddress NetMask);

    /// <summary>
    /// Suggests addresses for a tunnel adapter.
    /// </summary>
    internal interface INetworkInterfaceConfiguration
    {
        Task<INetworkInterfaceConfigurationSuggestion> SuggestConfigurationAsync(NetworkAdapter adapter, NetworkAdapterType networkAdapterType, CancellationToken cancellationToken);
    }

    /// <summary>
    /// A suggestion to be confirmed once the adapter works with it, or dismissed when it did not.
    /// </summary>
    internal interface INetworkInterfaceConfigurationSuggestion
    {
        NetworkInterfaceConfigurationValues Configuration { get; }

        void Confirm();

        void Dismiss();
    }

    /// <summary>
    /// Suggests a /30 from 10.211.0.0/16 that no adapter of the machine uses; the last confirmed
    /// one is suggested again, a dismissed one is not suggested again.
    /// </summary>
    internal sealed class NetworkInterfaceConfigurationManager : INetworkInterfaceConfiguration
    {
        /// <summary>
        /// A /30 holds four addresses: network, two hosts, broadcast.
        /// </summary>
        private static readonly IPAddress NetMask = IPAddress.Parse("255.255.255.252");
        private readonly object sync = new object();
        private readonly HashSet<int> dismissed = new HashSet<int>();
        private int? confirmed;

        public Task<INetworkInterfaceConfigurationSuggestion> SuggestConfigurationAsync(NetworkAdapter adapter, NetworkAdapterType networkAdapterType, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // The addresses are read before the lock, so the adapter query never holds up Confirm
            // or Dismiss. An address added after this point is not seen. Only IPv4 is compared,
            // because every candidate is IPv4.
            var used = new HashSet<IPAddress>(NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(Addresses)
                .Where(address => address.AddressFamily == AddressFamily.InterNetwork));

            lock (sync)
            {
                var candidates = (confirmed.HasValue ? new[] { confirmed.Value } : Array.Empty<int>())
                    .Concat(Enumerable.Range(0, 16384))
                    .Where(block => !dismissed.Contains(block));

                foreach (var block in candidates)
                {
                    // Host 1 is the far end and host 2 the adapter's own address. Hosts 0 and 3
                    // are the network and broadcast addresses.
                    var remote = AddressOf(block, 1);
                    var local = AddressOf(block, 2);
                    if (!used.Contains(remote) && !used.Contains(local))
                    {
                        INetworkInterfaceConfigurationSuggestion suggestion = new Suggestion(this, block, new NetworkInterfaceConfigurationValues(false, local, remote, NetMask));
                        return Task.FromResult(suggestion);
                    }
                }
            }

            // Reached only when every block is dismissed or has an address in use.
            throw new VpnAdapterException(NetworkAdapterStatus.WrongConfiguration, "No free address range for the tunnel adapter.");
        }

        private static IEnumerable<IPAddress> Addresses(NetworkInterface networkInterface)
        {
            try
            {
                return networkInterface.GetIPProperties().UnicastAddresses.Select(a => a.Address).ToArray();
            }
            catch (NetworkInformationException)
            {
                // An adapter whose properties cannot be read adds no addresses, so it does not
                // stop the search.
                return Enumerable.Empty<IPAddress>();
            }
        }

        private static IPAddress AddressOf(int block, int host)
        {
            // Block 300, host 2: offset 1202 = 4 × 256 + 178, giving 10.211.4.178. The highest
            // offset, 16383 × 4 + 2 = 65534, still fits two bytes.
            var offset = block * 4 + host;
            return new IPAddress(new byte[] { 10, 211, (byte)(offset >> 8), (byte)(offset & 0xFF) });
        }

        private sealed class Suggestion : INetworkInterfaceConfigurationSuggestion
        {
            private readonly NetworkInterfaceConfigurationManager owner;
            private readonly int block;

            public Suggestion(NetworkInterfaceConfigurationManager owner, int block, NetworkInterfaceConfigurationValues configuration)
            {
                this.owner = owner;
                this.block = block;
                Configuration = configuration;
            }

            public NetworkInterfaceConfigurationValues Configuration { get; }

            public void Confirm()
            {
                lock (owner.sync)
                {
                    // The latest confirmation wins, and the next suggestion tries this block
                    // first.
                    owner.confirmed = block;
                }
            }

            public void Dismiss()
            {
                lock (owner.sync)
                {
                    // A dismissed block stays excluded for the manager's lifetime, because nothing
                    // removes it from the set.
                    owner.dismissed.Add(block);
                    // This keeps confirmed from ever naming a dismissed block.
                    if (owner.confirmed == block)
                    {
                        owner.confirmed = null;
                    }
                }
            }
        }
    }
}
