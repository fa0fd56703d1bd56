/*
 * Serializable response wrapping a ProfileInfo taken from the constructor; the property is
 * declared nullable, so readers may see null.
 */
using System.Runtime.Serialization;

using Foundation.Rpc;
using Suite.Common.Account;

namespace Suite.Common.Communication.Queries;

[DataContract]
public sealed class ProfileInfoResponse(ProfileInfo profileInfo) : Response
{
    [DataMember]
    public ProfileInfo? ProfileInfo { get; init; } = profileInfo;
}
