using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data;

namespace Foundation.Vpn.Service
{
    /// <summary>
    /// The options a new session connects with.
    /// </summary>
    public interface IVpnOptionsProvider
    {
        VpnOptions GetOptions(VpnLocation virtualLocation);
    }

    /// <summary>
    /// Reads the protections from the user's settings in the value catalog; a setting that is not
    /// there is off, except local network access, which is on.
    /// </summary>
    public sealed class VpnOptionsProvider : IVpnOptionsProvider
    {
        public const string KillSwitchValueId = "Vpn.KillSwitch";
        public const string IPLeakPreventionValueId = "Vpn.IPLeakPrevention";
        public const string LocalNetworkAccessValueId = "Vpn.LocalNetworkAccess";
        public const string RouteDomainsValueId = "Vpn.RouteDomains";
        public const string BypassDomainsValueId = "Vpn.BypassDomains";

        private readonly IValueProviderCatalog valueProviderCatalog;

        public VpnOptionsProvider([NotNull] IValueProviderCatalog valueProviderCatalog)
        {
            this.valueProviderCatalog = Check.NotNull(valueProviderCatalog, nameof(valueProviderCatalog));
        }

        public VpnOptions GetOptions([NotNull] VpnLocation virtualLocation)
        {
            return new VpnOptions(virtualLocation)
            {
                KillSwitch = Read(KillSwitchValueId, false),
                EnableIPLeakPrevention = Read(IPLeakPreventionValueId, false),
                LocalNetworkAccess = Read(LocalNetworkAccessValueId, true),
                EnableRouteDomains = Read(RouteDomainsValueId, false),
                EnableBypassDomains = Read(BypassDomainsValueId, false)
            };
        }

        private bool Read(string valueId, bool fallback) =>
            valueProviderCatalog.TryGet<Bool>(valueId, out var provider) ? (bool)provider.Value : fallback;
    }
}
