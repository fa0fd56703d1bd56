using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Foundation.Annotations;
using Foundation.Common.Networking;
using Foundation.Firewall.Modules;
using Foundation.Firewall.Rules;

namespace Foundation.Vpn
{
    /// <summary>
    /// Lets a tunnel's own traffic through the firewall: its process, its adapter's addresses and
    /// the sockets it opens. Each permit is a rule that lasts until the returned object is disposed.
    /// </summary>
    public abstract class TunnelPermitFirewallModule : FirewallModuleBase
    {
        /// <summary>
        /// Guards permits only. Rules are built and applied outside it.
        /// </summary>
        private readonly object sync = new object();
        private readonly List<Permit> permits = new List<Permit>();

        public override FirewallModulePriority Priority => FirewallModulePriority.Critical;

        public IDisposable PermitProcess([NotNull] string imagePath)
        {
            Check.NotNull(imagePath, nameof(imagePath));

            // The key is the description text, so every process permit shares it. Each returned
            // object still removes only its own permit.
            return Add("Permit tunnel process", builder => new[]
            {
                builder("Permit tunnel process")
                    .WithProtocol(ProtocolType.Unspecified)
                    .WithProcessName(imagePath)
                    .WithDirection(FilteringRuleDirection.Both)
                    .WithFilteringFlags(FilteringFlags.Allow)
                    .Build()
            });
        }

        /// <summary>
        /// Permits traffic from the addresses the adapter has now.
        /// </summary>
        public IDisposable PermitNetworkAdapter(NetworkInterfaceIndex networkInterfaceIndex)
        {
            // Addresses are read each time the rules are rebuilt, not only now. An adapter with no
            // matching IPv4 index yields no rules.
            return Add("Permit tunnel adapter", builder => AddressesOf(networkInterfaceIndex)
                .Select(address => builder("Permit tunnel adapter " + networkInterfaceIndex)
                    .WithProtocol(ProtocolType.Unspecified)
                    .WithAddressFamily(address.AddressFamily)
                    .WithLocalIPAddress(address)
                    .WithDirection(FilteringRuleDirection.Both)
                    .WithFilteringFlags(FilteringFlags.Allow)
                    .Build())
                .ToArray());
        }

        /// <summary>
        /// Permits a connection to the remote end; the same end again adds nothing.
        /// </summary>
        protected void PermitRemoteEndPoint(object key, IPEndPoint remote, ProtocolType protocol)
        {
            if (remote == null)
            {
                return;
            }

            lock (sync)
            {
                // A key already permitted adds nothing. Keys compare with Equals.
                if (permits.Any(p => Equals(p.Key, key)))
                {
                    return;
                }
            }

            // The returned object is dropped, so this permit goes only through Withdraw(key).
            Add(key, builder => new[]
            {
                builder("Permit tunnel socket " + remote)
                    .WithProtocol(protocol)
                    .WithAddressFamily(remote.AddressFamily)
                    .WithRemoteIPAddress(remote.Address)
                    .WithRemotePort(remote.Port)
                    .WithDirection(FilteringRuleDirection.Outbound)
                    .WithFilteringFlags(FilteringFlags.Allow)
                    .Build()
            });
        }

        protected void Withdraw(object key)
        {
            Permit permit;
            lock (sync)
            {
                // Only the first permit with the key goes. An unknown key does nothing.
                permit = permits.FirstOrDefault(p => Equals(p.Key, key));
            }

            permit?.Dispose();
        }

        protected override void OnInitialize()
        {
            Apply();
        }

        protected override void OnCleanup()
        {
        }

        /// <summary>
        /// Rules apply at once after initialization. Before it, Apply returns early and
        /// OnInitialize builds them.
        /// </summary>
        private IDisposable Add(object key, Func<Func<string, IFilteringRuleBuilder>, IReadOnlyCollection<FilteringRule>> createRules)
        {
            var permit = new Permit(this, key, createRules);
            lock (sync)
            {
                permits.Add(permit);
            }

            Apply();
            return permit;
        }

        private void Remove(Permit permit)
        {
            lock (sync)
            {
                // A second Dispose of the same permit finds nothing and does not rebuild the
                // rules.
                if (!permits.Remove(permit))
                {
                    return;
                }
            }

            Apply();
        }

        /// <summary>
        /// Rebuilds the rules of every permit; before the module is initialized there is no
        /// context to build them with, and initializing applies them.
        /// </summary>
        private void Apply()
        {
            var context = Context;
            if (context == null)
            {
                return;
            }

            Permit[] current;
            lock (sync)
            {
                current = permits.ToArray();
            }

            // All rules are replaced from every permit on each change, and each permit's rule
            // factory runs again.
            FilteringRules = current.SelectMany(p => p.CreateRules(context.CreateFilteringRule)).ToArray();
            context.UpdateRules();
        }

        /// <summary>
        /// Matches by IPv4 interface index and yields every unicast address, IPv4 and IPv6 alike.
        /// Interfaces whose properties cannot be read are skipped.
        /// </summary>
        private static IEnumerable<IPAddress> AddressesOf(NetworkInterfaceIndex index)
        {
            foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                IPInterfaceProperties properties;
                int? interfaceIndex;
                try
                {
                    properties = networkInterface.GetIPProperties();
                    interfaceIndex = properties.GetIPv4Properties()?.Index;
                }
                catch (NetworkInformationException)
                {
                    continue;
                }

                // A null index, from an interface without IPv4, never matches.
                if (interfaceIndex == (int)index)
                {
                    foreach (var address in properties.UnicastAddresses)
                    {
                        yield return address.Address;
                    }
                }
            }
        }

        private sealed class Permit : IDisposable
        {
            private readonly TunnelPermitFirewallModule owner;
            private readonly Func<Func<string, IFilteringRuleBuilder>, IReadOnlyCollection<FilteringRule>> createRules;

            public Permit(TunnelPermitFirewallModule owner, object key, Func<Func<string, IFilteringRuleBuilder>, IReadOnlyCollection<FilteringRule>> createRules)
            {
                this.owner = owner;
                this.createRules = createRules;
                Key = key;
            }

            public object Key { get; }

            public IReadOnlyCollection<FilteringRule> CreateRules(Func<string, IFilteringRuleBuilder> builder) => createRules(builder);

            public void Dispose() => owner.Remove(this);
        }
    }
}
