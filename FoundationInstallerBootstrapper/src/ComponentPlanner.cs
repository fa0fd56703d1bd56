/*
 * Records the planned state of each feature and package and answers state queries. A lookup
 * returns the planned state first. If there is none, it returns the detected state, but only when
 * an upgrade was detected and the package is one of the upgrade packages. Otherwise it returns
 * Unknown. Planning the same identity again replaces the earlier state.
 */
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Installer.Bootstrapper.Metadata;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;

namespace Foundation.Installer.Bootstrapper;

internal sealed class ComponentPlanner : IComponentPlanner, IComponentSelector
{
    private readonly IDetectResult _detectResult;
    private readonly IUpgradePackageProvider _upgradePackageProvider;
    /// <summary>
    /// These maps are keyed by identity, so lookups depend on how FeatureIdentity and
    /// PackageIdentity define equality and hashing.
    /// </summary>
    private readonly Dictionary<FeatureIdentity, ComponentState> _featurePlanStates = new();
    private readonly Dictionary<PackageIdentity, ComponentState> _packagePlanStates = new();

    public ComponentPlanner([NotNull] IDetectResult detectResult, [NotNull] IUpgradePackageProvider upgradePackageProvider)
    {
        this._detectResult = Check.NotNull(detectResult, nameof(detectResult));
        this._upgradePackageProvider = Check.NotNull(upgradePackageProvider, nameof(upgradePackageProvider));
    }

    public ComponentState GetComponentState(FeatureIdentity featureIdentity)
    {
        Check.NotNull(featureIdentity, nameof(featureIdentity));
        if (this._featurePlanStates.TryGetValue(featureIdentity, out ComponentState state))
        {
            return state;
        }
        else if (this._detectResult.IsUpgradeDetected && this._upgradePackageProvider.Packages.Contains(featureIdentity.PackageId))
        {
            return this._detectResult.GetComponentState(featureIdentity);
        }

        // A feature that was never planned and has no upgrade fallback is reported as Unknown, not
        // as absent.
        return ComponentState.Unknown;
    }

    public ComponentState GetComponentState(PackageIdentity packageIdentity)
    {
        Check.NotNull(packageIdentity, nameof(packageIdentity));
        if (this._packagePlanStates.TryGetValue(packageIdentity, out ComponentState state))
        {
            return state;
        }
        else if (this._detectResult.IsUpgradeDetected && this._upgradePackageProvider.Packages.Contains(packageIdentity))
        {
            return this._detectResult.GetComponentState(packageIdentity);
        }

        return ComponentState.Unknown;
    }

    public void PlanComponent(PackageIdentity packageIdentity, ComponentState state)
    {
        Check.NotNull(packageIdentity, nameof(packageIdentity));
        // The indexer overwrites any earlier state, so the last PlanComponent call for an identity
        // wins.
        this._packagePlanStates[packageIdentity] = state;
    }

    public void PlanComponent(FeatureIdentity featureIdentity, ComponentState state)
    {
        Check.NotNull(featureIdentity, nameof(featureIdentity));
        // Feature plans are stored separately from package plans, so planning a feature does not
        // change its package's state.
        this._featurePlanStates[featureIdentity] = state;
    }
}
