using Foundation.Annotations;

namespace Suite.Service.AuraPlatform;

/// <summary>
/// <para>Provides a signature for custom Suite features.</para>
/// </summary>
public sealed record SuiteFeature
{
    /// <summary>
    /// <para>Initializes a new instance of the <see cref="SuiteFeature"/> record.</para>
    /// </summary>
    /// <param name="featureName">
    /// <para>The name of the custom feature.</para>
    /// </param>
    public SuiteFeature(string featureName)
    {
        // An empty name is rejected here, so Feature is never empty and ToString never returns an
        // empty string.
        Check.NotEmpty(featureName, nameof(featureName));
        Feature = featureName;
    }

    /// <summary>
    /// <para>Gets the name of the custom feature.</para>
    /// </summary>
    public string Feature
    {
        get;
    }

    /// <summary>
    /// Returns the bare name, so the record can be used directly wherever a feature name string is
    /// expected.
    /// </summary>
    public override string ToString() => Feature;
}
