/*
 * Immutable records for sign-in, token refresh, sign-out and token verification, each property
 * carried under the snake_case key set by its DataMember attribute.
 */
using System.Runtime.Serialization;

namespace Foundation.AuraPlatform.Auth.Dto;

/// <summary>
/// User profile included in family member list responses
/// </summary>
[DataContract]
internal sealed record FamilyMemberListResponseMemberProfile(
    [property: DataMember(Name = "first_name")] string FirstName,
    [property: DataMember(Name = "last_name")] string LastName
);

[DataContract]
internal sealed record RefreshTokenRequest(
    [property: DataMember(Name = "refresh_token")] string RefreshToken
);

/// <summary>
/// Same shape and keys as SignInResponse, so either record reads the same
/// access_token/refresh_token pair.
/// </summary>
[DataContract]
internal sealed record RefreshTokenResponse(
    [property: DataMember(Name = "access_token")] string AccessToken,
    [property: DataMember(Name = "refresh_token")] string RefreshToken
);

/// <summary>
/// Positional record, so it compares by value across Alias and Password.
/// </summary>
[DataContract]
internal sealed record SignInRequest(
    [property: DataMember(Name = "alias")] string Alias,
    [property: DataMember(Name = "password")] string Password
);

[DataContract]
internal sealed record SignInResponse(
    [property: DataMember(Name = "access_token")] string AccessToken,
    [property: DataMember(Name = "refresh_token")] string RefreshToken
);

/// <summary>
/// Identical in shape to RefreshTokenRequest but a separate type.
/// </summary>
[DataContract]
internal sealed record SignOutRequest(
    [property: DataMember(Name = "refresh_token")] string RefreshToken
);

/// <summary>
/// Carries the access token, unlike the refresh and sign-out requests.
/// </summary>
[DataContract]
internal sealed record VerifyTokenRequest(
    [property: DataMember(Name = "access_token")] string AccessToken
);
