/*
 * Serializable response with one boolean Value, which is false unless initialized.
 */
using System.Runtime.Serialization;

using Foundation.Rpc;

namespace Suite.Common.Communication.Queries;

[DataContract]
public sealed class IsFeatureEnabledResponse : Response
{
    [DataMember]
    public bool Value { get; init; }
}
