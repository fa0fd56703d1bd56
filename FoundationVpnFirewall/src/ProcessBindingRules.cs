using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Foundation.Firewall.Modules;
using Foundation.Firewall.Rules;
using Foundation.Networking;

namespace Foundation.Vpn.Firewall
{
    /// <summary>
    /// The rules that bind the sockets of listed processes to an adapter's addresses, shared by the
    /// bypass (primary adapter) and route (tunnel adapter) modules.
    /// </summary>
    internal static class ProcessBindingRules
    {
        /// <summary>
        /// One rule per process and adapter address, the unspecified addresses left out.
        /// </summary>
        public static IEnumerable<BindingRule> Create(IFirewallModuleContext context, NetworkInterface adapter, IEnumerable<string> processes)
        {
            var addresses = adapter.GetIpAddresses().Where(x => !x.IsAny()).Select(x => x.Address).ToArray();
            foreach (var process in processes)
            {
                foreach (var address in addresses)
                {
                    yield return context.CreateBindingRule()
                        .WithProcessName(process)
                        .WithAddressFamily(address.AddressFamily)
                        .WithNewLocalIPAddress(address)
                        .Build();
                }
            }
        }
    }
}
