/*
 * Immutable record holding a family id and an array of member entries, serialized as family_id and
 * members.
 */
using System.Runtime.Serialization;
namespace Foundation.AuraPlatform.Auth.Dto;

[DataContract]
internal sealed record FamilyMemberListResponse(
  [property: DataMember(Name = "family_id")]
  string FamilyId,
  [property: DataMember(Name = "members")]
  FamilyMemberListResponseMember[] Members);
