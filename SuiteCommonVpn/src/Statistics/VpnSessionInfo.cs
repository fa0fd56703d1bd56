using System;
using System.Runtime.Serialization;

using JetBrains.Annotations;

using Suite.Common.Vpn.Statistics;

namespace Suite.Common.Vpn.Statistics;

/// <summary>
/// Stores information about a session.
/// </summary>
[DataContract]
[UsedImplicitly]
public record VpnSessionInfo
{
    #region Public data members

    /// <summary>
    /// The type of connection used to connect to the VPN server.
    /// </summary>
    [DataMember(Name = "connectionType", IsRequired = true)]
    public InternetConnectionType ConnectionType { get; init; }

    /// <summary>
    /// A name of a network to which the VPN client was connected when connecting to the VPN server.
    /// </summary>
    [DataMember(Name = "networkName", IsRequired = true)]
    public string NetworkName { get; init; }

    /// <summary>
    /// A time when the connection to the VPN server was established.
    /// </summary>
    [DataMember(Name = "startTime", IsRequired = true)]
    public DateTimeOffset StartTime { get; init; }

    /// <summary>
    /// A time when the connection to the VPN server was ended or <see langword="null"/> if the
    /// connection is still active.
    /// </summary>
    [DataMember(Name = "endTime", IsRequired = true)]
    public DateTimeOffset? EndTime { get; init; }

    /// <summary>
    /// The current connection duration.
    /// </summary>
    [DataMember(Name = "duration", IsRequired = true)]
    public TimeSpan Duration { get; init; }

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="VpnSessionInfo"/> class.
    /// </summary>
    public VpnSessionInfo()
    {
        // Gives a new session a non-null network name until a caller sets one.
        // DataContractSerializer does not run constructors when it deserializes, so received
        // instances take the name from the "networkName" member. That member is marked required,
        // so a message without it fails to deserialize. An explicit null is still accepted.
        NetworkName = string.Empty;
    }

    #endregion
}
