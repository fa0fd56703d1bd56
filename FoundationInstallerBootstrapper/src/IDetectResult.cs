/*
 * Detection outcome: whether the product is installed, the upgrade flags and upgrade version, and
 * the per-package and per-feature component states.
 */
using System;
using Foundation.Installer.Bootstrapper.Metadata;

namespace Foundation.Installer.Bootstrapper;

public interface IDetectResult
{
	bool IsInstalled { get; }

	bool IsUpgradeDetected { get; }

	bool IsUpgradedFromThisDetected { get; }

	bool IsUninstallingDuringUpgrade { get; }

	Version UpgradeVersion { get; }

	ComponentState GetComponentState(PackageIdentity packageIdentity);

	ComponentState GetComponentState(FeatureIdentity featureIdentity);
}
