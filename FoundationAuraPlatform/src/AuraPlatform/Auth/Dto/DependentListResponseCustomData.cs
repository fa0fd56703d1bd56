/*
 * Immutable first- and last-name pair, serialized as the dependent record's custom_data member.
 */
using System.Runtime.Serialization;
namespace Foundation.AuraPlatform.Auth.Dto;

[DataContract]
internal sealed record DependentListResponseCustomData(
  [property: DataMember(Name = "first_name")]
  string FirstName,
  [property: DataMember(Name = "last_name")]
  string LastName);
