using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using Foundation.Rpc;
using Foundation.Vpn;

using JetBrains.Annotations;

using Suite.Common.Vpn.Communication;

namespace Suite.Common.Vpn.Communication.Queries;

/// <summary>
/// Represents a query for getting a list of locations available to the user.
/// </summary>
[DataContract]
[UsedImplicitly]
public sealed class LocationsQuery : Query
{
}

/// <summary>
/// Represents a response containing VPN locations that are available to the user.
/// </summary>
[DataContract]
[UsedImplicitly]
public sealed class LocationsResponse : Response
{
    #region Public data members

    /// <summary>
    /// A list of locations available to the user.
    /// </summary>
    [DataMember]
    public IEnumerable<VpnLocation> Locations { get; init; }

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="LocationsResponse"/> class.
    /// </summary>
    public LocationsResponse()
    {
        // Starts with an empty list so a newly built response reports no locations rather than
        // null. DataContractSerializer skips constructors when deserializing, so this default does
        // not apply on the receiving side. A response serialized with a null list arrives as null,
        // and readers should allow for that.
        Locations = Array.Empty<VpnLocation>();
    }

    #endregion
}

/// <summary>
/// Represents a query for getting recent VPN locations.
/// </summary>
[DataContract]
[UsedImplicitly]
public sealed class RecentLocationsQuery : Query
{
}

/// <summary>
/// Represents a response containing recent VPN locations.
/// </summary>
[DataContract]
[UsedImplicitly]
public sealed class RecentLocationsResponse : Response
{
    #region Public data members

    /// <summary>
    /// Recent VPN locations.
    /// </summary>
    [DataMember]
    public IEnumerable<VpnLocation> RecentLocations { get; init; }

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="RecentLocationsResponse"/> class.
    /// </summary>
    public RecentLocationsResponse()
    {
        // Same rule as for available locations. Only locally created responses start empty. A
        // deserialized response carries whatever was sent, which may be null because the member is
        // not marked required.
        RecentLocations = Array.Empty<VpnLocation>();
    }

    #endregion
}

/// <summary>
/// Represents a query for getting VPN settings.
/// </summary>
[DataContract]
[UsedImplicitly]
public sealed class VpnSettingsQuery : Query
{
}

/// <summary>
/// Represents a response containing VPN settings.
/// </summary>
[DataContract]
[UsedImplicitly]
public sealed class VpnSettingsResponse : Response
{
    #region Public data members

    /// <summary>
    /// The value indicating if protecting wireless internet connections is enabled.
    /// </summary>
    [DataMember]
    public bool SecureWirelessConnections { get; init; }

    #endregion
}
