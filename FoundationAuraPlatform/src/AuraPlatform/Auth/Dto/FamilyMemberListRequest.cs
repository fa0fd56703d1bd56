/*
 * Immutable record carrying only a user id, serialized under the user_id member name.
 */
using System.Runtime.Serialization;
namespace Foundation.AuraPlatform.Auth.Dto;

[DataContract]
internal sealed record FamilyMemberListRequest(
  [property: DataMember(Name = "user_id")]
  string UserId);
