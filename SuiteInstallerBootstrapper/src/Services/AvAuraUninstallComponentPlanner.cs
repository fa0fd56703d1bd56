/*
 * Adjusts how the package with ID AvAuraUninstallId is planned, based on the current plan action.
 * Initialize attaches a PlanPackageBegin handler and Dispose detaches it, and the handler ignores
 * every other package. On install the package is requested for caching only. On upgrade the
 * requested state is left alone, and when the detect result reports IsUpgradedFromThisDetected the
 * AvAuraUninstallParams engine variable is set to "-Uncache". Any other action is logged and
 * changes nothing.
 */
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Installer.Bootstrapper;
using Foundation.Installer.Common.Logging;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Suite.WixInstaller.Common;

namespace Suite.Installer.Bootstrapper.Services
{
    internal sealed class AvAuraUninstallComponentPlanner : IContainerScopeService
    {
        private readonly BootstrapperApplication _bootstrapperApplication;

        private readonly IPlanInfo _planInfo;
        
        private readonly ILogger _logger;

        private readonly IDetectResult _detectResult;

        public AvAuraUninstallComponentPlanner(
            [NotNull] BootstrapperApplication bootstrapperApplication, 
            [NotNull] IPlanInfo planInfo, 
            [NotNull] ILogger logger,
            [NotNull] IDetectResult detectResult)
        {
            Check.NotNull(bootstrapperApplication, nameof(bootstrapperApplication));
            Check.NotNull(planInfo, nameof(planInfo));
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(detectResult, nameof(detectResult));
            _bootstrapperApplication = bootstrapperApplication;
            _planInfo = planInfo;
            _logger = logger;
            _detectResult = detectResult;
        }

        public void Initialize()
        {
            _bootstrapperApplication.PlanPackageBegin += HandlePlanPackageBegin;
        }

        public void Dispose()
        {
            _bootstrapperApplication.PlanPackageBegin -= HandlePlanPackageBegin;
        }

        private void HandlePlanPackageBegin([NotNull] object sender, [NotNull] PlanPackageBeginEventArgs e)
        {
            if (e.PackageId != "AvAuraUninstallId")
            {
                return;
            }

            switch (_planInfo.Action)
            {
                case PlanAction.Install:
                    // RequestState.Cache has the engine cache the package's payload without
                    // executing it.
                    e.State = RequestState.Cache;
                    break;

                case PlanAction.Upgrade:
                    
                    if (_detectResult.IsUpgradedFromThisDetected)
                    {
                        // Only the engine variable changes here; e.State keeps the value the
                        // engine proposed.
                        _bootstrapperApplication.Engine.StringVariables[SuiteBootstrapperWellKnownVariables.AvAuraUninstallParams.BootstrapperName] = "-Uncache";
                    }

                    break;
                
                default:
                    // The action is formatted into the message, so unexpected cases show up in the
                    // log while planning goes on unchanged.
                    _logger.Log("Unexpected plan action: {0}", _planInfo.Action);
                    break;
            }
        }
    }
}
