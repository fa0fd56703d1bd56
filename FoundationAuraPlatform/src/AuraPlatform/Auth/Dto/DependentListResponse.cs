/*
 * Immutable record describing one dependent, mapping its email, user ids and nested name data to
 * snake_case data-contract member names.
 */
using System.Runtime.Serialization;
namespace Foundation.AuraPlatform.Auth.Dto;

[DataContract]
internal sealed record DependentListResponse(
  [property: DataMember(Name = "email")]
  string Email,
  [property: DataMember(Name = "user_id")]
  string UserId,
  [property: DataMember(Name = "parent_user_id")]
  string ParentUserId,
  [property: DataMember(Name = "custom_data")]
  DependentListResponseCustomData CustomData);
