/*
 * Serializable query that stores the given auth token as AccessToken, with no null check in the
 * constructor.
 */
using System.Runtime.Serialization;

using Foundation.Auth;
using Foundation.Rpc;

namespace Suite.Common.Communication.Queries;

[DataContract]
public sealed class ProfileInfoQuery(IAuthToken token) : Query
{
    [DataMember]
    public IAuthToken AccessToken { get; init; } = token;
}
