/*
 * Data contract for the reply to a sign-in start, giving an attempt id and the next challenge with
 * its own payload.
 */
using System.Runtime.Serialization;

namespace Foundation.AuraPlatform.Auth.Dto;

/// <summary>
/// IsRequired makes data contract deserialization throw when attempt_id or next_challenge is
/// absent, rather than leaving it null.
/// </summary>
[DataContract]
internal sealed record BeginSignInResponse([property: DataMember(Name = "attempt_id", IsRequired = true)] string AttemptId, [property: DataMember(Name = "next_challenge", IsRequired = true)] BeginSignInResponseChallenge NextChallenge);

[DataContract]
internal sealed record BeginSignInResponseChallenge([property: DataMember(Name = "challenge", IsRequired = true)] string Challenge, [property: DataMember(Name = "payload", IsRequired = true)] BeginSignInResponseChallengePayload Payload);
