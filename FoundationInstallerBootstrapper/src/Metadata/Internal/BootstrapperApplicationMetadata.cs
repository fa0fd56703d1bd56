/*
 * Builds the bundle's package and feature metadata from the loaded XML data. Initialize copies the
 * bundle properties, fills one dictionary of packages and one of features, then links features
 * into trees under their packages or parent features. Until Initialize runs, the properties hold
 * Guid.Empty, an empty name and empty dictionaries.
 */
using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Installer.Bootstrapper.Metadata.Internal.Dto;
using Foundation.Installer.Common.Logging;

namespace Foundation.Installer.Bootstrapper.Metadata.Internal;

internal sealed class BootstrapperApplicationMetadata : IBootstrapperApplicationMetadata, IInitializable
{
    private readonly ILogger _logger;
    private readonly Dictionary<PackageIdentity, IPackageMetadata> _packageMetadata;
    private readonly Dictionary<FeatureIdentity, IFeatureMetadata> _featureMetadata;

    public BootstrapperApplicationMetadata(ILogger logger)
    {
        Check.NotNull(logger, nameof(logger));

        _logger = logger;
        _packageMetadata = new Dictionary<PackageIdentity, IPackageMetadata>();
        _featureMetadata = new Dictionary<FeatureIdentity, IFeatureMetadata>();

        DisplayName = string.Empty;
    }

    public string DisplayName { get; private set; }

    public Guid Id { get; private set; }

    public Guid UpgradeCode { get; private set; }

    public IReadOnlyDictionary<PackageIdentity, IPackageMetadata> Packages => _packageMetadata;

    public IReadOnlyDictionary<FeatureIdentity, IFeatureMetadata> Features => _featureMetadata;

    /// <summary>
    /// Calling this a second time throws, because Dictionary.Add rejects the keys already stored by
    /// the first call.
    /// </summary>
    public void Initialize()
    {
        var info = BootstrapperApplicationDataLoader.Load(_logger);

        Id = info.BundleProperties.Id;
        UpgradeCode = info.BundleProperties.UpgradeCode;
        DisplayName = info.BundleProperties.DisplayName;

        foreach (var package in info.Packages)
        {
            // Packages without an id are dropped, so features that point at them are later left
            // out of every tree.
            if (string.IsNullOrEmpty(package.Id))
            {
                continue;
            }

            var packageMetadata = new PackageMetadata(new PackageIdentity(package.Id))
            {
                DisplayName = package.DisplayName,
                Description = package.Description
            };

            // A duplicate package id throws ArgumentException and stops the rest of
            // initialization.
            _packageMetadata.Add(packageMetadata.Id, packageMetadata);
        }

        foreach (var featureInfo in info.PackageFeatures)
        {
            if (string.IsNullOrEmpty(featureInfo.FeatureId))
            {
                continue;
            }

            var featureMetadata =
                new FeatureMetadata(new FeatureIdentity(featureInfo.FeatureId,
                    new PackageIdentity(featureInfo.PackageId)))
                {
                    DisplayName = featureInfo.Title,
                    Description = featureInfo.Description
                };

            // Keys combine feature id and package id, so a feature id may appear once per package;
            // a repeat within one package throws.
            _featureMetadata.Add(featureMetadata.Id, featureMetadata);
        }

        // Linking runs only after both dictionaries are complete, so a child may come before its
        // parent in the XML.
        BuildFeatureTree(info.PackageFeatures);
    }

    private void BuildFeatureTree(IEnumerable<FeatureInfo> featureInfos)
    {
        foreach (var featureInfo in featureInfos)
        {
            if (!_packageMetadata.TryGetValue(new PackageIdentity(featureInfo.PackageId), out var packageMetadata))
            {
                continue;
            }

            if (!_featureMetadata.TryGetValue(new FeatureIdentity(featureInfo.FeatureId, packageMetadata.Id),
                    out var featureMetadata))
            {
                continue;
            }

            if (string.IsNullOrEmpty(featureInfo.Parent))
            {
                PackageMetadata metadata = (PackageMetadata)packageMetadata;

                metadata.AddFeature(featureMetadata);
                continue;
            }

            // The parent is looked up in the same package; the indexer throws KeyNotFoundException
            // if that parent was not loaded. Example: feature A with no parent and feature B with
            // Parent A, both in package P, put A in P's Features and B in A's Features.
            FeatureMetadata parentMetadata = (FeatureMetadata)_featureMetadata[
                new FeatureIdentity(featureInfo.Parent, packageMetadata.Id)];

            parentMetadata.AddFeature(featureMetadata);
        }
    }
}
