/*
 * Models the continue sign-in reply: metadata with the server proof, and a session with access and
 * refresh tokens.
 */
using System.Runtime.Serialization;

namespace Foundation.AuraPlatform.Auth.Dto;

[DataContract]
internal sealed record ContinueSignInResponse
{
    /// <summary>
    /// Both keys are required, so a reply lacking either fails deserialization.
    /// </summary>
    [DataMember(Name = "metadata", IsRequired = true)]
    public ContinueSignInResponseMetadata Metadata { get; init; }

    [DataMember(Name = "session", IsRequired = true)]
    public ContinueSignInResponseSession Session { get; init; }

    public ContinueSignInResponse(ContinueSignInResponseMetadata metadata, ContinueSignInResponseSession session)
    {
        Metadata = metadata;
        Session = session;
    }
}
