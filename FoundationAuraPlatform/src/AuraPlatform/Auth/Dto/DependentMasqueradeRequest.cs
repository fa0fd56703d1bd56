/*
 * Immutable record pairing a user id with a dependent user id under snake_case member names.
 */
using System.Runtime.Serialization;
namespace Foundation.AuraPlatform.Auth.Dto;

[DataContract]
internal sealed record DependentMasqueradeRequest(
  [property: DataMember(Name = "user_id")]
  string UserId,
  [property: DataMember(Name = "dependent_user_id")]
  string DependentUserId);
