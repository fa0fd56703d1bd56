using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.ExtProc.Hydra;
using Foundation.Sdk.Features.Fluent;
using Foundation.Sdk.Features.Toggling;
using Foundation.Vpn.Reporting;

namespace Foundation.Vpn.Hydra
{
    /// <summary>
    /// Reads the protocol version from the tunnel host.
    /// </summary>
    internal sealed class HydraVersionProvider : IVpnProtocolVersionProvider
    {
        private readonly MelraDor host;

        public HydraVersionProvider([NotNull] MelraDor host)
        {
            this.host = Check.NotNull(host, nameof(host));
        }

        public string GetProtocolVersion() => host.QueryProtocolVersion();
    }

    internal static class HydraStrings
    {
        public const string NetworkInterfaceNotFoundDescriptionMessage = "The Hydra network adapter was not found.";
    }

    internal static class StringStorage
    {
        /// <summary>Log message when the connection's {0} could not be filled in.</summary>
        public const string ConnectionLog_FillFailed = "Filling the connection {0} failed.";
    }

    /// <summary>
    /// Hydra's feature toggles: the protocol is on where the tunnel adapter can exist, on 64-bit
    /// Windows.
    /// </summary>
    internal sealed class HydraFeatureCatalog : IFeatureToggleCatalog
    {
        public IEnumerable<IFeatureToggle> GetFeatureToggles()
        {
            yield return FeatureToggle.Enable(HydraFeature.HydraProtocol)
                .When(ConditionFactory.Is64BitOperatingSystem());
        }
    }

    /// <summary>
    /// Adds Hydra's facts to the report of a connection start: its backend mode and the routes
    /// section the configuration came from.
    /// </summary>
    internal sealed class HydraProtocolConnectionStartReport : IProtocolConnectionStartReport
    {
        public string Protocol => HydraProtocol.ProtocolName;

        public void Fill(IVpnConnectionAttemptInfo connectionAttemptInfo, IDictionary<string, object> properties)
        {
            if (connectionAttemptInfo is HydraConnectionAttemptInfo hydra)
            {
                properties["backend_mode"] = hydra.Properties.BackendMode.ToString();
                properties["routes_source"] = hydra.RoutesSource.ToString();
                properties["unified_sd"] = hydra.Configuration.UnifiedSd;
            }
        }
    }
}
