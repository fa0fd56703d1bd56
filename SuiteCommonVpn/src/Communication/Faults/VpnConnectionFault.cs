using System.Runtime.Serialization;

using Foundation.Rpc;

using JetBrains.Annotations;

using Suite.Common.Vpn.Communication;

namespace Suite.Common.Vpn.Communication.Faults;

/// <summary>
/// Represents a fault which may arise due to VPN related errors.
/// </summary>
[DataContract]
[UsedImplicitly]
public class VpnConnectionFault : Fault
{
    #region Public data members

    /// <summary>
    /// The type of the fault.
    /// </summary>
    [DataMember]
    [UsedImplicitly]
    public ConnectionFailedReason FaultType { get; set; }

    #endregion
}
