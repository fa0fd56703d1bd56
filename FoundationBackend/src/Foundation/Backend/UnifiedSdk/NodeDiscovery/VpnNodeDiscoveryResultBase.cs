using Foundation.Annotations;
using JetBrains.Annotations;
using UnifiedSDK.Core.Model;

namespace Foundation.Backend.UnifiedSdk.NodeDiscovery;

/// <summary>
///     Base class for whatever node discovery result might come from any currently supported VPN protocol.
/// </summary>
[PublicAPI]
public abstract class VpnNodeDiscoveryResultBase
{
    /// <summary>
    /// Both arguments are required; a null value fails here, so the properties below are never null
    /// for a built result.
    /// </summary>
    protected VpnNodeDiscoveryResultBase(string carrierId, Credentials credentials)
    {
        Check.NotNull(carrierId, nameof(carrierId));
        Check.NotNull(credentials, nameof(credentials));

        CarrierId = carrierId;
        Credentials = credentials;
    }

    public string CarrierId { get; }
    /// <summary>
    /// Username and Password are read from Credentials on each access rather than being copied at
    /// construction.
    /// </summary>
    public string Username => Credentials.UserName;
    public string Password => Credentials.UserPassword;
    public Credentials Credentials { get; }
}
