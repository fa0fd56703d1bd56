/*
 * Serializable query carrying one FeatureKey, left at that type's default unless initialized.
 */
using System.Runtime.Serialization;

using Foundation.Rpc;
using Foundation.Sdk.Features;

namespace Suite.Common.Communication.Queries;

[DataContract]
public sealed class IsFeatureEnabledQuery : Query
{
    [DataMember]
    public FeatureKey FeatureKey { get; init; }
}
