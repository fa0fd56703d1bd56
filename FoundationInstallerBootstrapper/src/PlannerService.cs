/*
 * Steers engine planning by the component selections. As the engine plans, each package and each
 * MSI feature gets its requested state from the component planner. Initialize subscribes to the
 * bootstrapper's PlanPackageBegin and PlanMsiFeature events, and Dispose removes both handlers.
 * The plan info's current action decides which rules apply.
 */
using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Foundation.Composition;
using Foundation.Installer.Bootstrapper.Metadata;
using Foundation.Annotations;


namespace Foundation.Installer.Bootstrapper
{
    internal sealed class PlannerService : IContainerScopeService, IDisposable
    {
        public PlannerService(BootstrapperApplication bootstrapper, IComponentPlanner componentPlanner, IPlanInfo planInfo)
        {
            Check.NotNull(bootstrapper, nameof(bootstrapper));
            Check.NotNull(componentPlanner, nameof(componentPlanner));
            Check.NotNull(planInfo, nameof(planInfo));

            _bootstrapper = bootstrapper;
            _componentPlanner = componentPlanner;
            _planInfo = planInfo;
        }

        public void Initialize()
        {
            _bootstrapper.PlanMsiFeature += this.HandlePlanMsiFeature;
            _bootstrapper.PlanPackageBegin += this.HandlePlanPackageBegin;
        }

        public void Dispose()
        {
            _bootstrapper.PlanMsiFeature -= this.HandlePlanMsiFeature;
            _bootstrapper.PlanPackageBegin -= this.HandlePlanPackageBegin;
        }

        void HandlePlanPackageBegin(object? sender, PlanPackageBeginEventArgs e)
        {
            // For Install or Modify, a package marked installed is requested Present and one
            // marked not installed is requested Absent. Any other component state keeps the
            // engine's proposed state.
            if (_planInfo.Action is PlanAction.Install or PlanAction.Modify)
            {
                e.State = _componentPlanner.GetComponentState(new PackageIdentity(e.PackageId)) switch
                {
                    ComponentState.Installed =>     RequestState.Present,
                    ComponentState.NotInstalled =>  RequestState.Absent,
                    _ =>                            e.State
                };
            }
            else if (_planInfo.Action == PlanAction.Uninstall)
            {
                e.State = _componentPlanner.GetComponentState(new PackageIdentity(e.PackageId)) switch
                {
                    ComponentState.NotInstalled => RequestState.None,
                    _ =>                           e.State
                };
            }
        }

        /// <summary>
        /// Features are steered only for Install or Modify, and an Uninstall leaves feature states
        /// alone. The identity pairs the feature id with its package id, so the same feature id in
        /// two packages is looked up separately. For example, a feature marked Installed becomes
        /// Local.
        /// </summary>
        void HandlePlanMsiFeature(object? sender, PlanMsiFeatureEventArgs e)
        {
            if (_planInfo.Action == PlanAction.Install || _planInfo.Action == PlanAction.Modify)
            {
                e.State = _componentPlanner.GetComponentState(
                    new FeatureIdentity(e.FeatureId, new PackageIdentity(e.PackageId))) switch
                {
                    ComponentState.Installed =>     FeatureState.Local,
                    ComponentState.NotInstalled =>  FeatureState.Absent,
                    _ =>                            e.State
                };
            }
        }

        readonly BootstrapperApplication _bootstrapper;
        readonly IComponentPlanner _componentPlanner;
        readonly IPlanInfo _planInfo;
    }
}
