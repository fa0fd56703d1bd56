using System.Runtime.Serialization;

namespace Suite.Service.AuraPlatform.Profile;

/// <summary>
/// Represents a profile name.
/// </summary>
[DataContract]
public record ProfileName {
  /// <summary>
  /// Gets the first name of the user.
  /// </summary>
  [DataMember(Name = "first")]
  public string First { get; init; }

  /// <summary>
  /// Gets the middle name of the user.
  /// </summary>
  [DataMember(Name = "middle")]
  public string Middle { get; init; }

  /// <summary>
  /// Gets the last name of the user.
  /// </summary>
  [DataMember(Name = "last")]
  public string Last { get; init; }

  /// <summary>
  /// Gets the suffix of the user.
  /// </summary>
  [DataMember(Name = "suffix")]
  public string Suffix { get; init; }
} // ProfileName
