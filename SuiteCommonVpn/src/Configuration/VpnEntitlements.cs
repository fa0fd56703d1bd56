using JetBrains.Annotations;

namespace Suite.Common.Vpn.Configuration;

/// <summary>
/// Provides the names of the common services entitlements used by VPN related applications.
/// </summary>
[PublicAPI]
public static class VpnEntitlements
{
    #region Public fields

    /// <summary>
    /// The name of the entitlement for accessing VPN related services.
    /// </summary>
    public static readonly string Vpn = "Vpn";

    /// <summary>
    /// The name of the entitlement for selecting VPN locations by the user.
    /// </summary>
    public static readonly string SelectLocations = "Vpn.LocationSelection";

    #endregion
}
