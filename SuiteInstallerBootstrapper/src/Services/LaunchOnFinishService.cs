/*
 * Launches the installed product when its container scope is torn down, provided the plan wasn't
 * an uninstall, the apply finished with status zero and no reboot is under way.
 */
using System;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Installer.Bootstrapper;

namespace Suite.Installer.Bootstrapper.Services
{
    internal sealed class LaunchOnFinishService : IContainerScopeService
    {
        private readonly IProductLauncher _productLauncher;
        private readonly IApplyResult _applyResult;
        private readonly IPlanInfo _planInfo;
        private readonly IRebootService _rebootService;
        private bool _isDisposed;

        public LaunchOnFinishService(IProductLauncher productLauncher, IApplyResult applyResult, IPlanInfo planInfo, IRebootService rebootService)
        {
            Check.NotNull(productLauncher, nameof(productLauncher));
            Check.NotNull(applyResult, nameof(applyResult));
            Check.NotNull(planInfo, nameof(planInfo));
            Check.NotNull(rebootService, nameof(rebootService));

            _productLauncher = productLauncher;
            _applyResult = applyResult;
            _planInfo = planInfo;
            _rebootService = rebootService;
        }

        /// <summary>
        /// Nothing to set up; all the work happens in Dispose, at the end of the scope.
        /// </summary>
        public void Initialize()
        {
        }

        public void Dispose()
        {
            if (_isDisposed)
                return;

            // All four conditions must hold: e.g. a completed install with status 0 and no reboot
            // launches, while a nonzero status, an uninstall plan or a reboot in progress skips
            // the launch.
            if (_planInfo.Action != PlanAction.Uninstall && _applyResult.IsCompleted && !_rebootService.IsRebooting && _applyResult.Status == 0)
            {
                _productLauncher.Launch();
            }

            // Set after the launch attempt, so a repeated Dispose does nothing.
            _isDisposed = true;
        }
    }
}
