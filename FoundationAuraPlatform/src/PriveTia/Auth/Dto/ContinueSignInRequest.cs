/*
 * Wraps a sign-in attempt id and its client proof payload as the body for continuing sign-in.
 */
using System.Runtime.Serialization;

namespace Foundation.AuraPlatform.Auth.Dto;

[DataContract]
internal sealed record ContinueSignInRequest
{
    /// <summary>
    /// Neither member is marked required.
    /// </summary>
    [DataMember(Name = "attempt_id")]
    public string AttemptId { get; init; }

    [DataMember(Name = "payload")]
    public ContinueSignInRequestPayload Payload { get; init; }

    public ContinueSignInRequest(string attemptId, ContinueSignInRequestPayload payload)
    {
        AttemptId = attemptId;
        Payload = payload;
    }
}
