/*
 * Feature node in the metadata tree, identified by its feature id and owning package.
 */
using Foundation.Annotations;

namespace Foundation.Installer.Bootstrapper.Metadata.Internal;

internal sealed class FeatureMetadata : ComponentMetadata, IFeatureMetadata
{
    public FeatureMetadata(FeatureIdentity id)
    {
        Check.NotNull(id, nameof(id));

        Id = id;
    }

    public FeatureIdentity Id { get; }

    public override bool Equals(IComponentMetadata other)
    {
        // Equality uses only the identity, so display text and child features play no part.
        return other is IFeatureMetadata feature && Equals(feature.Id, Id);
    }
}
