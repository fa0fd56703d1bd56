using System;
using System.Runtime.Serialization;

namespace Suite.Service.AuraPlatform.Profile;

/// <summary>
/// Represents a profile response.
/// </summary>
[DataContract]
public record ProfileResponse {
  /// <summary>
  /// Gets the profile name.
  /// </summary>
  [DataMember(Name = "name")]
  public ProfileName Name { get; init; }

  /// <summary>
  /// Gets the address of the user.
  /// </summary>
  [DataMember(Name = "address")]
  public ProfileAddress Address { get; init; }

  /// <summary>
  /// Gets the creation date of the user.
  /// </summary>
  [DataMember(Name = "createdAt", IsRequired = true)]
  public DateTimeOffset CreatedAt { get; init; }

  /// <summary>
  /// Gets the email address of the user.
  /// </summary>
  [DataMember(Name = "emailAddress")]
  public string Email { get; init; }
} // ProfileResponse
