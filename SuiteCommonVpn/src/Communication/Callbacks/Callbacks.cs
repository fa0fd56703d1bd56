using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using Foundation.Rpc;

using JetBrains.Annotations;

using Suite.Common.Vpn.Statistics;

namespace Suite.Common.Vpn.Communication.Callbacks;

/// <summary>
/// Contains information about the active session.
/// </summary>
[DataContract]
[UsedImplicitly]
public sealed record ActiveSessionInfoCallback : Callback
{
    #region Public data members

    /// <summary>
    /// The information about the active session.
    /// <br/>
    /// Note that this member is <see langword="null"/> if the VPN connection is not established.
    /// </summary>
    [DataMember]
    public VpnSessionInfo SessionInfo { get; init; }

    #endregion
}

/// <summary>
/// Represents a callback that is invoked when the information about the completed sessions
/// changes.
/// </summary>
[DataContract]
[UsedImplicitly]
public sealed record CompletedSessionsInfoChangedCallback : Callback
{
    #region Public data members

    /// <summary>
    /// The information about the sessions.
    /// </summary>
    [DataMember]
    public IEnumerable<VpnSessionInfo> Sessions { get; init; }

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="CompletedSessionsInfoChangedCallback"/> class.
    /// </summary>
    public CompletedSessionsInfoChangedCallback()
    {
        // An empty list, not null, means no completed sessions for callbacks built in code. The
        // serializer creates received instances without running this constructor, and the member
        // is not required, so a received callback may hold null if the sender serialized one.
        // Receivers should treat null and empty the same.
        Sessions = Array.Empty<VpnSessionInfo>();
    }

    #endregion
}

/// <summary>
/// Represents a callback that is invoked when an active VPN connection is broken.
/// </summary>
[DataContract]
[UsedImplicitly]
[CallbackNoInvalidate]
public sealed record ConnectionBrokenCallback : Callback;
