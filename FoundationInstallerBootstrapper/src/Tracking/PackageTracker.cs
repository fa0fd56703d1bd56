/*
 * Reports one tracking event per executed package, naming the action the bundle took on it. The
 * detect handlers record a per-package action in a dictionary keyed by package id. The
 * execute-complete handler reads it back to pick the event namespace and action name, then adds
 * success and restart fields and, on failure, split error fields. Initialize must be called for
 * any events to be seen, and Dispose removes the same four handlers.
 */
using System;
using System.Collections.Generic;

using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Errors;
using Foundation.Installer.Common;
using Foundation.Installer.Common.Logging;
using Foundation.Sdk.Presentation;
using Foundation.Tracking;

using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;


namespace Foundation.Installer.Bootstrapper.Tracking
{
    /// <summary>
    /// WiX Package Level Tracking.
    /// </summary>
    internal sealed class PackageTracker : IContainerScopeService
    {
        private readonly BootstrapperApplication _bootstrapper;
        private readonly IEventTracker _eventTracker;
        private readonly ILogger _logger;
        /// <summary>
        /// Filled during detection and read at execution. Entries are overwritten per id and never
        /// removed, so they last as long as the tracker.
        /// </summary>
        private readonly Dictionary<string, PackageAction> _packageActions = new Dictionary<string, PackageAction>();

        private const string NoReporting = "NoReporting";

        /// <summary>
        /// Package Tracker.
        /// </summary>
        public PackageTracker(
            BootstrapperApplication bootstrapper,
            IEventTracker eventTracker,
            ILogger logger)
        {
            _bootstrapper = bootstrapper.NotNull("bootstrapper");
            _eventTracker = eventTracker.NotNull("eventTracker");
            _logger = logger.NotNull("logger");
        }

        /// <summary>
        ///   Initializes the service.
        /// </summary>
        public void Initialize()
        {
            _bootstrapper.DetectCompatiblePackage += HandleDetectCompatiblePackage;
            _bootstrapper.DetectPackageBegin += HandleDetectPackageBegin;
            _bootstrapper.DetectPackageComplete += HandleDetectPackageComplete;
            _bootstrapper.ExecutePackageComplete += HandleExecutePackageComplete;
        }

        public void Dispose()
        {
            _bootstrapper.DetectCompatiblePackage -= HandleDetectCompatiblePackage;
            _bootstrapper.DetectPackageBegin -= HandleDetectPackageBegin;
            _bootstrapper.DetectPackageComplete -= HandleDetectPackageComplete;
            _bootstrapper.ExecutePackageComplete -= HandleExecutePackageComplete;
        }

        private void HandleDetectCompatiblePackage(object sender, DetectCompatiblePackageEventArgs e)
        {
            _logger.Log("Detected compatible package (PackageId = {0}, CompatiblePackageId = {1}).", e.PackageId, e.CompatiblePackageId);

            // Marks the package as an upgrade; a later DetectPackageComplete with state Absent or
            // Present overwrites this with Install or Uninstall.
            _packageActions[e.PackageId] = PackageAction.Upgrade;
        }

        private void HandleDetectPackageBegin(object sender, DetectPackageBeginEventArgs e)
        {
            _logger.Log("Begin detect package with Id = {0}.", e.PackageId);

            // Resets the package to None so that a value from an earlier detect pass does not
            // carry over.
            _packageActions[e.PackageId] = PackageAction.None;
        }

        private void HandleDetectPackageComplete(object sender, DetectPackageCompleteEventArgs e)
        {
            _logger.Log("Complete detect package with Id = {0}, State is {1}.", e.PackageId, e.State);

            // Absent maps to Install and Present to Uninstall. Any other state keeps the value set
            // by the begin or compatible handler, and the indexer relies on it: an id with no
            // earlier entry throws KeyNotFoundException here.
            _packageActions[e.PackageId] = e.State switch
            {
                PackageState.Absent => PackageAction.Install,
                PackageState.Present => PackageAction.Uninstall,
                _ => _packageActions[e.PackageId],
            };
        }

        private void HandleExecutePackageComplete(object sender, ExecutePackageCompleteEventArgs e)
        {
            _logger.Log("Execute package with Id = {0} complete. Restart state is {1}, Status is 0x{2:X8}.", e.PackageId, e.Restart, e.Status);

            // Do not report packages whose id contains NoReporting
            if (e.PackageId.Contains(NoReporting))
            {
                // The match is case-sensitive and may fall anywhere in the id; the package is
                // still logged above before being skipped.
                return;
            }

            // Success requires the exact S_OK status; any other value, including other non-failure
            // codes, counts as failure.
            bool success = e.Status == Hresult.S_OK;
            bool restartRequired = e.Restart == ApplyRestart.RestartRequired;
            bool restartInitiated = e.Restart == ApplyRestart.RestartInitiated;

            // An id never seen during detection falls back to None, which yields the generic
            // execute_complete names.
            PackageAction packageAction = _packageActions.TryGetValue(e.PackageId, out var action) ? action : PackageAction.None;
            string actionName = packageAction switch
            {
                PackageAction.Install => "install",
                PackageAction.Uninstall => "uninstall",
                PackageAction.Upgrade => "update",
                _ => "execute_complete",
            };
            string eventNamespace = packageAction switch
            {
                PackageAction.Install => "package_install",
                PackageAction.Uninstall => "package_uninstall",
                PackageAction.Upgrade => "package_upgrade",
                _ => "package_execute_complete",
            };

            Dictionary<string, object> data = new Dictionary<string, object>
            {
                ["action"] = actionName,
                ["package_id"] = e.PackageId,
                ["success"] = success,
                ["restart_required"] = restartRequired,
                ["restart_initiated"] = restartInitiated
            };

            // Example: a status of 0x80071234 gives error_code 0x1234 (4660) and error_facility 7.
            // Masking first keeps both values non-negative even though the status itself is
            // negative.
            if (e.Status != Hresult.S_OK)
            {
                // 65535 = 0xFFFF = Code Mask
                int errorCode = e.Status & 0xFFFF;

                // 134152192 = 0x07FF0000 = Facility Mask
                int errorFacility = (e.Status & 0x07FF0000) >> 16;

                data["error_code"] = errorCode;
                data["error_facility"] = errorFacility;
            }

            // The namespace picked from the action becomes the event's metadata, and the
            // dictionary becomes its payload.
            _eventTracker.Track(new EventMetadata(eventNamespace), data);
        }

        /// <summary>
        /// None is the default and the fallback for packages without a recorded action.
        /// </summary>
        private enum PackageAction
        {
            None = 0,
            Install,
            Uninstall,
            Upgrade,
        }
    }
}
