/*
 * Request body that pairs a user id with a subscription string, sent under the keys user_id and
 * subscription.
 */
using System.Runtime.Serialization;

namespace Foundation.AuraPlatform.Auth.Dto;

[DataContract]
internal sealed record DependentListRequest
{
    [DataMember(Name = "user_id")]
    public string UserId { get; init; }

    [DataMember(Name = "subscription")]
    public string Subscription { get; init; }

    public DependentListRequest(string userId, string subscription)
    {
        UserId = userId;
        Subscription = subscription;
    }
}
