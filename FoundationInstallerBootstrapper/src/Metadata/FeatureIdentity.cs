/*
 * Identifies a feature by its id together with the package that owns it, so equal feature ids in
 * different packages stay distinct keys.
 */
using Foundation.Annotations;

namespace Foundation.Installer.Bootstrapper.Metadata;

public sealed record FeatureIdentity
{
    public FeatureIdentity(string featureId, PackageIdentity packageId)
    {
        Check.NotNull(featureId, nameof(featureId));
        Check.NotNull(packageId, nameof(packageId));

        FeatureId = featureId;
        PackageId = packageId;
    }

    public string FeatureId { get; }
    public PackageIdentity PackageId { get; }

    /// <summary>
    /// Prints only the feature id, so features from different packages can print alike.
    /// </summary>
    public override string ToString()
    {
        return FeatureId;
    }
}
