/*
 * Collects the results of the bootstrapper's detect phase so later code can ask whether the
 * product, its packages and its MSI features are installed, and whether an upgrade relation
 * exists. Initialize subscribes handlers to the detect events and Dispose removes the same
 * handlers, so Initialize must run before detection starts or nothing is captured. The handlers
 * fill two dictionaries and a few flags, the GetComponentState overloads read them back, and the
 * completion handler logs the whole record.
 */
extern alias WindowsInstallerXml;

using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Installer.Bootstrapper.Metadata;
using Foundation.Installer.Common.Logging;
using Suite.Identity;
using WindowsInstallerXml::Microsoft.Deployment.WindowsInstaller;
using WindowsInstallerXml::Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Foundation.Installer.Bootstrapper {
	internal sealed record DetectState : IDetectResult, IInitializable {

		/// <summary>
		/// Detected states by identity. The feature and package handlers write only when the key is
		/// absent, while the related-MSI handler overwrites, so an entry written first by the
		/// related-MSI handler is kept against those later reports.
		/// </summary>
		private readonly Dictionary<FeatureIdentity, ComponentState> _featureStates = new Dictionary<FeatureIdentity, ComponentState>();
		private readonly Dictionary<PackageIdentity, ComponentState> _packageStates = new Dictionary<PackageIdentity, ComponentState>();

		private readonly BootstrapperApplication _bootstrapper;
		private readonly ILogger _logger;
		private readonly IBootstrapperCommand _bootstrapperCommand;
		private bool _isInstalled;

		public DetectState([NotNull] BootstrapperApplication bootstrapper, [NotNull] ILogger logger, [NotNull] IBootstrapperCommand bootstrapperCommand)
		{
			_bootstrapper = Check.NotNull(bootstrapper, nameof(bootstrapper));
			_logger = Check.NotNull(logger, nameof(logger));
			_bootstrapperCommand = Check.NotNull(bootstrapperCommand, nameof(bootstrapperCommand));
		}

		/// <summary>
		/// True when DetectBegin reported the bundle installed, or when any upgrade or update
		/// bundle was seen even if that flag is false.
		/// </summary>
		public bool IsInstalled => _isInstalled || IsUpgradeDetected;

		public bool IsUpgradeDetected { get; private set; }
		public bool IsUpgradedFromThisDetected { get; private set; }

		/// <summary>
		/// Version from the last MajorUpgrade or MinorUpdate related bundle; stays null when none
		/// was reported.
		/// </summary>
		public Version? UpgradeVersion { get; private set; }

		public bool IsUninstallingDuringUpgrade => _bootstrapperCommand.Action == LaunchAction.Uninstall
		                                           && _bootstrapperCommand.Display == Display.Embedded
		                                           && _bootstrapperCommand.Relation == RelationType.Upgrade;

		public void Initialize()
		{
			_bootstrapper.DetectBegin += HandleDetectBegin;
			_bootstrapper.DetectRelatedBundle += HandleDetectRelatedBundle;
			_bootstrapper.DetectRelatedMsiPackage += HandleDetectRelatedMsiPackage;
			_bootstrapper.DetectPackageComplete += BootstrapperOnDetectPackageComplete;
			_bootstrapper.DetectMsiFeature += BootstrapperOnDetectMsiFeature;
			_bootstrapper.DetectComplete += HandleDetectComplete;
		}

		public void Dispose()
		{
			_bootstrapper.DetectBegin -= HandleDetectBegin;
			_bootstrapper.DetectRelatedBundle -= HandleDetectRelatedBundle;
			_bootstrapper.DetectRelatedMsiPackage -= HandleDetectRelatedMsiPackage;
			_bootstrapper.DetectPackageComplete -= BootstrapperOnDetectPackageComplete;
			_bootstrapper.DetectMsiFeature -= BootstrapperOnDetectMsiFeature;
			_bootstrapper.DetectComplete -= HandleDetectComplete;
		}

		/// <summary>
		/// An identity with no recorded state falls back to Installed, not Unknown, so a feature
		/// the engine never reported counts as present.
		/// </summary>
		public ComponentState GetComponentState(FeatureIdentity featureIdentity)
		{
			Check.NotNull(featureIdentity, nameof(featureIdentity));

			return _featureStates.TryGetValue(featureIdentity, out var featureState) ? featureState : ComponentState.Installed;
		}

		public ComponentState GetComponentState(PackageIdentity packageIdentity)
		{
			Check.NotNull(packageIdentity, nameof(packageIdentity));

			return _packageStates.TryGetValue(packageIdentity, out var packageState) ? packageState : ComponentState.Installed;
		}

		/// <summary>
		/// An upgrade or update operation records the version and returns, so the second check only
		/// sees other operations. Example: with ProductVersion 2.0, a related bundle of version 3.0
		/// whose relation type is Upgrade but whose operation is neither sets
		/// IsUpgradedFromThisDetected.
		/// </summary>
		private void HandleDetectRelatedBundle(object? sender, DetectRelatedBundleEventArgs e)
		{
			if (e.Operation == RelatedOperation.MajorUpgrade || e.Operation == RelatedOperation.MinorUpdate)
			{
				IsUpgradeDetected = true;
				UpgradeVersion = e.Version;
				return;
			}

			if (e.RelationType == RelationType.Upgrade && Suite.Identity.Defs.ProductVersion < e.Version)
			{
				IsUpgradedFromThisDetected = true;
			}
		}

		private void HandleDetectBegin(object? sender, DetectBeginEventArgs e)
		{
			_isInstalled = e.Installed;
		}

		/// <summary>
		/// Absent maps to NotInstalled, Local to Installed and any other feature state to Unknown;
		/// a repeated report for the same feature keeps its first value.
		/// </summary>
		private void BootstrapperOnDetectMsiFeature(object? sender, DetectMsiFeatureEventArgs e)
		{
			var featureIdentity = new FeatureIdentity(e.FeatureId, new PackageIdentity(e.PackageId));
			if (!_featureStates.ContainsKey(featureIdentity))
			{
				_featureStates[featureIdentity] = e.State switch
				{
					FeatureState.Absent => ComponentState.NotInstalled,
					FeatureState.Local => ComponentState.Installed,
					_ => ComponentState.Unknown
				};
			}
		}

		private void BootstrapperOnDetectPackageComplete(object? sender, DetectPackageCompleteEventArgs e)
		{
			var packageIdentity = new PackageIdentity(e.PackageId);
			if (!_packageStates.ContainsKey(packageIdentity))
			{
				_packageStates[packageIdentity] = e.State switch
				{
					PackageState.Absent => ComponentState.NotInstalled,
					PackageState.Present => ComponentState.Installed,
					_ => ComponentState.Unknown
				};
			}
		}

		/// <summary>
		/// For a major-upgrade MSI relation, asks Windows Installer about the product code and
		/// records the package and each of its features under this package's id, overwriting
		/// earlier entries; a feature counts as installed only when its state is Local.
		/// </summary>
		private void HandleDetectRelatedMsiPackage(object? sender, DetectRelatedMsiPackageEventArgs e)
		{
			if (e.Operation == RelatedOperation.MajorUpgrade)
			{
				var productInstallation = new ProductInstallation(e.ProductCode);
				var packageIdentity = new PackageIdentity(e.PackageId);
				_packageStates[packageIdentity] = productInstallation.IsInstalled ? ComponentState.Installed : ComponentState.NotInstalled;

				foreach (var feature in productInstallation.Features)
				{
					var featureIdentity = new FeatureIdentity(feature.FeatureName, packageIdentity);
					_featureStates[featureIdentity] = feature.State == InstallState.Local ? ComponentState.Installed : ComponentState.NotInstalled;
				}
			}
		}

		private void HandleDetectComplete(object? sender, DetectCompleteEventArgs e)
		{
			// The record's generated ToString prints its public properties, so the log shows the
			// detected flags and upgrade version.
			_logger.Log("Detect complete: {0}", this);
		}
	}
}
