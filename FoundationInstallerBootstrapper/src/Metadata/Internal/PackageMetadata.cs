/*
 * Package node in the metadata tree, holding its top-level features once the builder links them.
 */
using Foundation.Annotations;

namespace Foundation.Installer.Bootstrapper.Metadata.Internal;

internal sealed class PackageMetadata : ComponentMetadata, IPackageMetadata
{
    public PackageMetadata(PackageIdentity id)
    {
        Check.NotNull(id, nameof(id));

        Id = id;
    }

    public PackageIdentity Id { get; }

    public override bool Equals(IComponentMetadata other)
    {
        // Two packages are equal exactly when their identities hold the same id string.
        return other is IPackageMetadata package && Equals(package.Id, Id);
    }
}
