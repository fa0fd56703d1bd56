/*
 * Data contract for the request that begins a sign-in: an auth_provider name plus a nested payload
 * of flow, alias and SrpA.
 */
using System.Runtime.Serialization;

namespace Foundation.AuraPlatform.Auth.Dto;

[DataContract]
internal sealed record BeginSignInRequest([property: DataMember(Name = "auth_provider")] string AuthProvider, [property: DataMember(Name = "payload")] BeginSignInRequestPayload Payload);

[DataContract]
internal sealed record BeginSignInRequestPayload([property: DataMember(Name = "flow")] string Flow, [property: DataMember(Name = "alias")] string Alias, [property: DataMember(Name = "a")] string SrpA);
