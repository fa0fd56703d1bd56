using JetBrains.Annotations;

namespace Suite.Common.Vpn.Communication;

/// <summary>
/// Provides the names of the common Vpn application components.
/// </summary>
[PublicAPI]
public static class VpnCommunication
{
    #region Public fields

    /// <summary>
    /// The name of the VPN service.
    /// </summary>
    public static readonly string ComponentName = "vpn";

    #endregion
}
