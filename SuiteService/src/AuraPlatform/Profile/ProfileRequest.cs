using System.Runtime.Serialization;

namespace Suite.Service.AuraPlatform.Profile;

/// <summary>
/// Represents a profile request.
/// </summary>
[DataContract]
public record ProfileRequest {
  /// <summary>
  /// Gets the user id.
  /// </summary>
  [DataMember(Name = "id")]
  public string UserId { get; init; } = string.Empty;
} // ProfileRequest
