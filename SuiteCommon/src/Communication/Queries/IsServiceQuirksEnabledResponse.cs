/*
 * Serializable response whose IsEnabled flag comes from the constructor argument, though an object
 * initializer can still replace it.
 */
using System.Runtime.Serialization;

using Foundation.Rpc;

namespace Suite.Common.Communication.Queries;

[DataContract]
public sealed class IsServiceQuirksEnabledResponse(bool isEnabled) : Response
{
    [DataMember]
    public bool IsEnabled { get; init; } = isEnabled;
}
