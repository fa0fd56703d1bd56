using System.Runtime.Serialization;

namespace Suite.Service.ServiceDiscovery.SuiteFeatures;

/// <summary>
/// Both members are required, so a feature entry missing "enabled" or "group_id" fails to
/// deserialize.
/// </summary>
[DataContract]
public sealed record SuiteFeatureData
{
    #region Fields

    private readonly bool _enabled;
    private readonly string _groupId;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="SuiteFeatureData"/> class.
    /// </summary>
    public SuiteFeatureData()
    {
        // Keeps GroupId non-null when an instance is created without deserialization.
        _groupId = string.Empty;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets whether a feature is enabled.
    /// </summary>
    [DataMember(Name = "enabled", IsRequired = true)]
    public bool Enabled
    {
        get => _enabled;
        init => _enabled = value;
    }

    /// <summary>
    /// Gets the id of a user group for which a <see cref="Enabled"/> value is defined.
    /// </summary>
    [DataMember(Name = "group_id", IsRequired = true)]
    public string GroupId
    {
        get => _groupId;
        init => _groupId = value;
    }

    #endregion
}
