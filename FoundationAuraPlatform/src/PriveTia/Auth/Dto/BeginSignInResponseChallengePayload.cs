/*
 * Holds a sign-in challenge read from the server: a user id, a salt and a value under the key b,
 * all as strings.
 */
using System.Runtime.Serialization;

namespace Foundation.AuraPlatform.Auth.Dto;

[DataContract]
internal sealed record BeginSignInResponseChallengePayload
{
    /// <summary>
    /// Each member is required, so a reply lacking any of these keys fails deserialization.
    /// </summary>
    [DataMember(Name = "user_id", IsRequired = true)]
    public string UserId { get; init; }

    [DataMember(Name = "salt", IsRequired = true)]
    public string SrpSalt { get; init; }

    [DataMember(Name = "b", IsRequired = true)]
    public string SrpB { get; init; }

    public BeginSignInResponseChallengePayload(string userId, string srpSalt, string srpB)
    {
        UserId = userId;
        SrpSalt = srpSalt;
        SrpB = srpB;
    }
}
