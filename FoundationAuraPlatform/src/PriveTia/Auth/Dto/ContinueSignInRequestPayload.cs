/*
 * Holds the client proof string, nested under the payload key of a continue sign-in request.
 */
using System.Runtime.Serialization;

namespace Foundation.AuraPlatform.Auth.Dto;

[DataContract]
internal sealed record ContinueSignInRequestPayload
{
    [DataMember(Name = "client_proof")]
    public string ClientProof { get; init; }

    public ContinueSignInRequestPayload(string clientProof)
    {
        ClientProof = clientProof;
    }
}
