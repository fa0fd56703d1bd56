/*
 * Data contract for an error payload with one required "message" member.
 */
using System.Runtime.Serialization;

namespace Foundation.AuraPlatform.Auth.Dto;

[DataContract]
internal record ErrorResponse {
	[DataMember( Name = "message", IsRequired = true )]
	public string Message { get; init; } = string.Empty;
}
