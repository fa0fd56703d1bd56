/*
 * Shared base for package and feature metadata: it holds display text and a growing list of child
 * features that the metadata builder fills through AddFeature, while callers see only a read-only
 * view of that list.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Foundation.Annotations;

namespace Foundation.Installer.Bootstrapper.Metadata.Internal;

[DebuggerDisplay("{DisplayName}")]
internal abstract class ComponentMetadata : IComponentMetadata
{
    private readonly List<IFeatureMetadata> _features;

    protected ComponentMetadata()
    {
        _features = new List<IFeatureMetadata>();
    }

    public string DisplayName { get; init; } = string.Empty;

    public string Description { get; init; } = string.Empty;

    public IReadOnlyCollection<IFeatureMetadata> Features => _features;

    public void AddFeature(IFeatureMetadata feature)
    {
        Check.NotNull(feature, nameof(feature));

        // Duplicates are not rejected; adding the same feature twice lists it twice.
        _features.Add(feature);
    }

    public abstract bool Equals(IComponentMetadata other);
}
