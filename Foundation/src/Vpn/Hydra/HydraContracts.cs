using System.Threading;
using System.Threading.Tasks;
using Foundation.ServiceDiscovery;

namespace Foundation.Vpn.Hydra
{
    /// <summary>
    /// Where the external tunnel tools and their state live.
    /// </summary>
    internal interface IExtProcConfiguration
    {
        string Tools32Directory { get; }

        string Tools64Directory { get; }

        string GetOrCreateIsolatedStorageDirectory(string key);
    }

    internal interface IHydraConfigurationFactory
    {
        Task<HydraConfiguration> Create(VpnLocation location, VpnBackendMode vpnBackendMode, VpnRoutesSource vpnRoutesSource, string unifiedRoutesConfiguration, CancellationToken cancellationToken);
    }

    internal interface IHydraConfigurationValidator
    {
        bool ValidateSection(IRawSection section);
    }

    /// <summary>
    /// A section is valid when it holds a JSON object.
    /// </summary>
    internal sealed class HydraConfigurationValidator : IHydraConfigurationValidator
    {
        public bool ValidateSection(IRawSection section)
        {
            if (section == null || !section.HasValue())
            {
                return false;
            }

            try
            {
                return section.ToJsonObject() != null;
            }
            catch (ServiceDiscoveryException)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// The driver service name of the adapter Hydra prefers.
    /// </summary>
    internal interface IPreferredNetworkDeviceProvider
    {
        string PreferredNetworkDevice { get; }
    }

    internal sealed class PreferredNetworkDeviceProvider : IPreferredNetworkDeviceProvider
    {
        /// <summary>The TAP-Windows adapter's driver service.</summary>
        public string PreferredNetworkDevice => "tap0901";
    }
}
