/*
 * Makes sure the driver and engine packages are installed during an upgrade. At scope start it
 * registers three packages, the app package included, with the upgrade register and subscribes to
 * plan begin. When the engine starts planning and an upgrade was detected, it asks the component
 * selector to plan the driver and engine packages as present.
 */
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Installer.Bootstrapper;
using Foundation.Installer.Bootstrapper.Components;
using Foundation.Installer.Bootstrapper.Metadata;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Suite.Installer.Bootstrapper.Services
{
    internal class UpgradeComponentsPlanner : IContainerScopeService
    {
        private readonly BootstrapperApplication _bootstrapperApplication;
        private readonly IComponentSelector _componentSelector;
        private readonly IDetectResult _detectResult;
        private readonly IUpgradePackageRegister _upgradePackageRegister;

        public UpgradeComponentsPlanner(BootstrapperApplication bootstrapperApplication,
            IComponentSelector componentSelector, IDetectResult detectResult,
            IUpgradePackageRegister upgradePackageRegister)
        {
            _bootstrapperApplication = Check.NotNull(bootstrapperApplication, nameof(bootstrapperApplication));
            _componentSelector = Check.NotNull(componentSelector, nameof(componentSelector));
            _detectResult = Check.NotNull(detectResult, nameof(detectResult));
            _upgradePackageRegister =
                Check.NotNull(upgradePackageRegister, nameof(upgradePackageRegister));
        }

        public void Initialize()
        {
            // Registration happens before the PlanBegin subscription, so the register already
            // holds all three packages when planning starts.
            _upgradePackageRegister.RegisterPackage(new PackageIdentity("UltraAvAppPackageX64Id"));
            _upgradePackageRegister.RegisterPackage(new PackageIdentity("SuiteAvDriversX64Id"));
            _upgradePackageRegister.RegisterPackage(new PackageIdentity("SuiteAvEngineX64Id"));
            _bootstrapperApplication.PlanBegin += HandlePlanBegin;
        }

        public void Dispose()
        {
            // Removes the handler added in Initialize, so planning outside this scope isn't
            // touched.
            _bootstrapperApplication.PlanBegin -= HandlePlanBegin;
        }

        private void HandlePlanBegin(object sender, PlanBeginEventArgs e)
        {
            // Plan sideways upgrade.
            // We need to upgrade AV driver when previous version is installed
            if (_detectResult.IsUpgradeDetected)
            {
                // The app package is registered above but not forced here; only the driver and
                // engine packages are set to Present.
                _componentSelector.PlanComponent(new PackageIdentity("SuiteAvDriversX64Id"),
                    ComponentState.Present);
                _componentSelector.PlanComponent(new PackageIdentity("SuiteAvEngineX64Id"),
                    ComponentState.Present);
            }
        }
    }
}
