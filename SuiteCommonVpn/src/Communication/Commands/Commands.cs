using System.Runtime.Serialization;

using Foundation.Common;
using Foundation.Rpc;

using JetBrains.Annotations;

using Suite.Common;
using Suite.Common.Vpn.Communication;

namespace Suite.Common.Vpn.Communication.Commands;

/// <summary>
/// Represents a command for updating VPN settings.
/// </summary>
[DataContract]
[UsedImplicitly]
public sealed class UpdateVpnSettingsCommand : Command
{
    #region Public data members

    /// <summary>
    /// The value indicating if protecting wireless internet connections is enabled.
    /// </summary>
    [DataMember]
    [UsedImplicitly]
    public bool SecureWirelessConnections { get; init; }

    #endregion
}

/// <summary>
/// Represents a command for connecting to VPN.
/// </summary>
[DataContract]
[UsedImplicitly]
public sealed class VpnConnectCommand : Command
{
    #region Public data members

    /// <summary>
    /// The value to describe the source of the command.
    /// </summary>
    [DataMember]
    [UsedImplicitly]
    public Reason Reason { get; init; }

    /// <summary>
    /// The value identifying VPN location to which user is connecting.
    /// </summary>
    [DataMember]
    [UsedImplicitly]
    public string Location { get; init; }

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="VpnConnectCommand"/> class.
    /// </summary>
    public VpnConnectCommand()
    {
        // Reason.Empty marks a command created without a stated source, so a missing source is
        // never null at the sender. The serializer does not call this constructor when reading a
        // message, so a receiver can still get a null Reason if the sender serialized one.
        Reason = Reason.Empty;
        // An empty location string stands for "no location given". Code that handles the command
        // has to decide what an empty value means, since nothing here checks it. As with Reason,
        // this default applies only to instances built in code, not to deserialized ones.
        Location = string.Empty;
    }

    #endregion
}

/// <summary>
/// Represents a command for disconnecting from VPN.
/// </summary>
[DataContract]
[UsedImplicitly]
public sealed class VpnDisconnectCommand : Command
{
    #region Public data members

    /// <summary>
    /// The value to describe the source of the command.
    /// </summary>
    [DataMember]
    [UsedImplicitly]
    public Reason Reason { get; init; }

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="VpnDisconnectCommand"/> class.
    /// </summary>
    public VpnDisconnectCommand()
    {
        // Keeps the source non-null for disconnect commands built in code. Deserialized commands
        // keep the sent value, because DataContractSerializer bypasses constructors.
        Reason = Reason.Empty;
    }

    #endregion
}
