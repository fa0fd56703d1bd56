/*
 * Holds the server proof returned in the metadata of a continue sign-in reply; the key
 * server_proof is required.
 */
using System.Runtime.Serialization;

namespace Foundation.AuraPlatform.Auth.Dto;

[DataContract]
internal sealed record ContinueSignInResponseMetadata
{
    [DataMember(Name = "server_proof", IsRequired = true)]
    public string ServerProof { get; init; }

    public ContinueSignInResponseMetadata(string serverProof)
    {
        ServerProof = serverProof;
    }
}
