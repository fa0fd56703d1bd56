/*
 * Immutable record for one family member, holding a user id, a role kept as a plain string and a
 * nested profile record.
 */
using System.Runtime.Serialization;
namespace Foundation.AuraPlatform.Auth.Dto;

[DataContract]
internal sealed record FamilyMemberListResponseMember(
  [property: DataMember(Name = "user_id")]
  string UserId,
  [property: DataMember(Name = "role")]
  string Role,
  [property: DataMember(Name = "profile")]
  FamilyMemberListResponseMemberProfile Profile);
