using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Firewall.Modules;

namespace Foundation.Vpn.WireGuard
{
    /// <summary>
    /// Registers the WireGuard partner protocol and what it needs.
    /// </summary>
    public sealed class WireGuardComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.AppendToSingletonCollection<IVpnProtocol, WireGuardPartnerProtocol>();
            registrar.RegisterSingleton<WireGuardServerCatalog>();
            registrar.RegisterSingleton<ILibraryLoader, WireGuardLibraryLoader>();

            // As for Hydra: the module joins the firewall's collection and is what the protocol
            // asks for its permits; both must be the one instance.
            registrar.AppendToSingletonCollection<IFirewallModule, WireGuardFirewallModule>();
            registrar.RegisterSingleton<IWireGuardConsumeFirewallRules, WireGuardFirewallModule>();
        }
    }
}
