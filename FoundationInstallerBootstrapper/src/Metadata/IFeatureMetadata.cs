/*
 * Component metadata that is identified by a FeatureIdentity.
 */
using System;

namespace Foundation.Installer.Bootstrapper.Metadata;

public interface IFeatureMetadata : IComponentMetadata, IEquatable<IComponentMetadata>
{
    FeatureIdentity Id { get; }
}
