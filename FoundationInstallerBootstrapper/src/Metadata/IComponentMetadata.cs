/*
 * Display name, description and child features shared by package and feature metadata, with
 * equality through IEquatable.
 */
using System;
using System.Collections.Generic;

namespace Foundation.Installer.Bootstrapper.Metadata;

public interface IComponentMetadata : IEquatable<IComponentMetadata>
{
	string DisplayName { get; }

	string Description { get; }

	IReadOnlyCollection<IFeatureMetadata> Features { get; }
}
