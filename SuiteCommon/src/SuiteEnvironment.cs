using System.Runtime.Serialization;

namespace Suite.Common;

/// <summary>
/// Represents a switchable runtime environment such as Default or Test.
/// </summary>
[DataContract]
public sealed record SuiteEnvironment
{
    /// <summary>
    /// Environment value indicating the default runtime endpoints.
    /// </summary>
    public static readonly SuiteEnvironment Default = new(nameof(Default));

    /// <summary>
    /// Environment value indicating the test runtime endpoints.
    /// </summary>
    public static readonly SuiteEnvironment Test = new(nameof(Test));

    /// <summary>
    /// Equality is by Name because this is a record, so a new instance built with "Test" compares
    /// equal to the shared Test value. Name is stored as given, null included.
    /// </summary>
    public SuiteEnvironment(string name)
    {
        Name = name;
    }

    /// <summary>
    /// Gets the symbolic name of the environment.
    /// </summary>
    [DataMember]
    public string Name { get; init; }
}
