/*
 * Bundle-level metadata: a display name, an id and an upgrade code, plus lookups from identity to
 * package and feature metadata.
 */
using System;
using System.Collections.Generic;

namespace Foundation.Installer.Bootstrapper.Metadata;

public interface IBootstrapperApplicationMetadata
{
	string DisplayName { get; }

	Guid Id { get; }

	Guid UpgradeCode { get; }

	IReadOnlyDictionary<PackageIdentity, IPackageMetadata> Packages { get; }

	IReadOnlyDictionary<FeatureIdentity, IFeatureMetadata> Features { get; }
}
