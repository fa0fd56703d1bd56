/*
 * Supplies the location code for a connect request by returning whatever the injected locations
 * provider reports at the moment of the call, with no caching or validation here.
 */
using Foundation.Annotations;
using Suite.Client.Vpn.Locations;

namespace Suite.Client.Vpn.Connection
{
    internal class ConnectLocationResolver : IConnectLocationResolver
    {
        private readonly ILocationsProvider _locationsProvider;

        public ConnectLocationResolver(ILocationsProvider locationsProvider)
        {
            Check.NotNull(locationsProvider, nameof(locationsProvider));
            _locationsProvider = locationsProvider;
        }

        public string ResolveConnectLocationCode()
        {
            return _locationsProvider.Location;
        }
    }
}
