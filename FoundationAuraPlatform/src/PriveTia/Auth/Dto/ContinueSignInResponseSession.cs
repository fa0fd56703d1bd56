/*
 * Holds the access and refresh tokens from the session part of a continue sign-in reply.
 */
using System.Runtime.Serialization;

namespace Foundation.AuraPlatform.Auth.Dto;

[DataContract]
internal sealed record ContinueSignInResponseSession
{
    /// <summary>
    /// Both tokens are required keys, so a session missing either fails deserialization.
    /// </summary>
    [DataMember(Name = "access_token", IsRequired = true)]
    public string AccessToken { get; init; }

    [DataMember(Name = "refresh_token", IsRequired = true)]
    public string RefreshToken { get; init; }

    public ContinueSignInResponseSession(string accessToken, string refreshToken)
    {
        AccessToken = accessToken;
        RefreshToken = refreshToken;
    }
}
