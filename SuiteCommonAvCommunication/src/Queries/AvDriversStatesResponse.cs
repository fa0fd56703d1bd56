using System.Runtime.Serialization;
using Foundation.Rpc;

namespace Suite.Common.Av.Communication.Queries;

/// <summary>
///     The response for the on access and the security enhancement driver state
/// </summary>
[DataContract]
public sealed class AvDriversStatesResponse : Response
{

    /// <summary>
    ///     The on access driver state.
    /// </summary>
    [DataMember]
    public AvDriverState OnAccessMiniFilterDriverState { get; init; }

    /// <summary>
    ///     The security enhancement driver state.
    /// </summary>
    [DataMember]
    public AvDriverState OnAccessSecurityEnhancementDriverState { get; init; }
}
