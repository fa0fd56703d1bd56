/*
 * Wraps another session manager and may swap the location passed to BeginSession before
 * delegating, while RestartSession and EndSession pass straight through. The given location is
 * kept only for the OpenVpnSplitTunneling protocol, matched ignoring case, and only while the
 * SelectLocations feature is enabled; in every other case a new VpnLocation built from an empty
 * string is sent instead.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Sdk.Features;
using Foundation.Vpn;


namespace Suite.Service.Vpn.Connection
{
    internal sealed class VpnLocationSubstituteSessionManager : IVpnSessionManager
    {
        public VpnLocationSubstituteSessionManager(
            IVpnSessionManager decoratee,
            IFeatureManager featureManager)
        {
            Check.NotNull(decoratee, nameof(decoratee));
            Check.NotNull(featureManager, nameof(featureManager));

            _decoratee = decoratee;
            _featureManager = featureManager;
        }

        public Task BeginSession(string protocol, VpnLocation virtualLocation, Reason reason)
        {
            var vpnLocation = GetVpnLocation(protocol, virtualLocation);

            return _decoratee.BeginSession(protocol, vpnLocation, reason);
        }

        public Task RestartSession(VpnLocation virtualLocation, Reason reason)
        {
            return _decoratee.RestartSession(virtualLocation, reason);
        }

        public Task EndSession(Reason reason)
        {
            return _decoratee.EndSession(reason);
        }

        /// <summary>
        /// Trace: any protocol other than split tunneling returns the substitute at the first
        /// check; split tunneling with SelectLocations disabled returns it at the second; only
        /// split tunneling with SelectLocations enabled keeps the caller's location.
        /// </summary>
        private VpnLocation GetVpnLocation(string protocol, VpnLocation currentVpnLocation)
        {
            if (!IsSplitTunneling(protocol))
            {
                return new VpnLocation("");
            }

            if (IsVirtualLocationSelectionEnabled())
            {
                return new VpnLocation("");
            }

            return currentVpnLocation;
        }

        private static bool IsSplitTunneling(string protocol)
        {
            return string.Equals(protocol, VpnValues.Protocols.OpenVpnSplitTunneling, System.StringComparison.OrdinalIgnoreCase);
        }

        private bool IsVirtualLocationSelectionEnabled()
        {
            return !_featureManager.IsFeatureEnabled(VpnFeatures.SelectLocations);
        }


        private readonly IVpnSessionManager _decoratee;
        private readonly IFeatureManager _featureManager;
    }
}
