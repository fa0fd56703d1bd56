/*
 * Component metadata that is identified by a PackageIdentity.
 */
using System;

namespace Foundation.Installer.Bootstrapper.Metadata;

public interface IPackageMetadata : IComponentMetadata, IEquatable<IComponentMetadata>
{
    PackageIdentity Id { get; }
}
