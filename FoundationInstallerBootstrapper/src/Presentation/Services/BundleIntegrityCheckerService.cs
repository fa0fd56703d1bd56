/*
 * Starts the bootstrapper integrity check on a background task when the scope initializes, and
 * consults its result when an install is planned. If the check failed and the user declines the
 * integrity warning, planning is cancelled and the application shuts down. Dispose detaches the
 * planning handler that Initialize attached.
 */
using System;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Installer.Bootstrapper.Presentation.Dialogs;
using Foundation.Sdk.Presentation;

namespace Foundation.Installer.Bootstrapper.Presentation.Services
{
    internal sealed class BundleIntegrityCheckerService : IContainerScopeService
    {
        private readonly IWellKnownDialogs _wellKnownDialogs;
        private readonly IPlanNotify _planNotify;
        private readonly IApplicationControls _applicationControls;
        private readonly BundleIntegrityChecker _bundleIntegrityChecker;

        private Task<bool> _task;

        public BundleIntegrityCheckerService(IWellKnownDialogs wellKnownDialogs, IPlanNotify planNotify, IApplicationControls applicationControls, BundleIntegrityChecker bundleIntegrityChecker)
        {
            Check.NotNull(wellKnownDialogs, nameof(wellKnownDialogs));
            Check.NotNull(planNotify, nameof(planNotify));
            Check.NotNull(applicationControls, nameof(applicationControls));
            Check.NotNull(bundleIntegrityChecker, nameof(bundleIntegrityChecker));

            _wellKnownDialogs = wellKnownDialogs;
            _planNotify = planNotify;
            _applicationControls = applicationControls;
            _bundleIntegrityChecker = bundleIntegrityChecker;
        }

        public void Initialize()
        {
            _planNotify.Planning += HandlePlanning;
            // Running the check off-thread lets it overlap with startup; the planning handler
            // blocks on it only when an install is planned.
            _task = Task.Run(_bundleIntegrityChecker.VerifyBootstrapperIntegrity);
        }

        public void Dispose()
        {
            _planNotify.Planning -= HandlePlanning;
        }

        private void HandlePlanning(object sender, PlanEventArgs e)
        {
            // Order matters: the task is waited on only for installs, and the dialog appears only
            // when the check returned false. A null task, as before Initialize, counts as passed.
            // For example, a failed check plus a declined warning cancels the plan and exits with
            // code 0, while accepting the warning lets the install proceed.
            if (e.Action == PlanAction.Install && !(_task?.GetAwaiter().GetResult() ?? true) && !_wellKnownDialogs.ShowIntegrityWarningDialog())
            {
                e.Cancel = true;
                _applicationControls.Shutdown(0);
            }
        }
    }
}
