/*
 * Immutable record pairing a user id with a family member id under snake_case names.
 */
using System.Runtime.Serialization;
namespace Foundation.AuraPlatform.Auth.Dto;

[DataContract]
internal sealed record FamilyMasqueradeRequest(
  [property: DataMember(Name = "user_id")]
  string UserId,
  [property: DataMember(Name = "member_id")]
  string MemberId);
