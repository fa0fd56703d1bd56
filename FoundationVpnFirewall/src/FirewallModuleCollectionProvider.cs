using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Firewall.Modules;

namespace Foundation.Vpn.Firewall
{
    /// <summary>
    /// Offers the firewall every registered module, highest priority first.
    /// </summary>
    internal sealed class FirewallModuleCollectionProvider : IFirewallModuleCollectionProvider
    {
        private readonly IFirewallModule[] _modules;

        public FirewallModuleCollectionProvider(IEnumerable<IFirewallModule> modules)
        {
            Check.NotNull(modules, nameof(modules));
            // OrderByDescending is stable, so modules of equal priority keep their registration
            // order. ToArray takes the order once, and later priority changes are not reflected.
            _modules = modules.OrderByDescending(module => module.Priority).ToArray();
        }

        public IEnumerable<IFirewallModule> Modules => _modules;
    }
}
