/*
 * Tracks three installer milestones through stage actions. An open event at startup carries
 * details about the installer file. A start event marks the beginning of processing. An end event
 * at Finished or Error carries result codes, error details and elapsed time. Start and end events
 * also report whether a tornetor migration flag is set under the user's product registry key. None
 * of this happens until Initialize runs, and Dispose releases the stage registrations.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Extensions;
using Foundation.Common.IO;
using Foundation.Composition;
using Foundation.Installer.Bootstrapper.Services;
using Foundation.Installer.Common;
using Foundation.Installer.Common.Logging;
using Foundation.Installer.UI.Tracking;

namespace Foundation.Installer.Bootstrapper.Tracking
{
    internal sealed class InstallerEventsTracker: IContainerScopeService
    {
        private readonly ILogger _logger;
        private readonly InstallerOpenEventTracker _installerOpenEventTracker;
        private readonly IBundleProperties _bundleProperties;
        private readonly IRegistryKeyCatalog _registryKeyCatalog;
        private readonly IFileMetadataProvider _fileMetadataProvider;
        private readonly IInstallerStageActions _installerStageActions;
        private readonly IInstallerActionTracker _installerActionTracker;
        private readonly IErrorResult _errorResult;
        private readonly IApplyResult _applyResult;
        private readonly DisposableBag _disposableBag;
        /// <summary>
        /// Started in TrackStartEvent and stopped in TrackEndEvent, so duration covers processing.
        /// If Error is reached without Processing, the stopwatch never ran and duration is 0.
        /// </summary>
        private readonly Stopwatch _stopwatch;

        public InstallerEventsTracker(
            ILogger logger, InstallerOpenEventTracker installerOpenEventTracker, IBundleProperties bundleProperties,
            IRegistryKeyCatalog registryKeyCatalog, IFileMetadataProvider fileMetadataProvider,
            IInstallerStageActions installerStageActions, IInstallerActionTracker installerActionTracker,
            IErrorResult errorResult, IApplyResult applyResult)
        {
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(installerOpenEventTracker, nameof(installerOpenEventTracker));
            Check.NotNull(bundleProperties, nameof(bundleProperties));
            Check.NotNull(registryKeyCatalog, nameof(registryKeyCatalog));
            Check.NotNull(fileMetadataProvider, nameof(fileMetadataProvider));
            Check.NotNull(installerStageActions, nameof(installerStageActions));
            Check.NotNull(installerActionTracker, nameof(installerActionTracker));
            Check.NotNull(errorResult, nameof(errorResult));
            Check.NotNull(applyResult, nameof(applyResult));

            _logger = logger;
            _installerOpenEventTracker = installerOpenEventTracker;
            _bundleProperties = bundleProperties;
            _registryKeyCatalog = registryKeyCatalog;
            _fileMetadataProvider = fileMetadataProvider;
            _installerStageActions = installerStageActions;
            _installerActionTracker = installerActionTracker;
            _errorResult = errorResult;
            _applyResult = applyResult;
            _disposableBag = new DisposableBag(1);
            _stopwatch = new Stopwatch();
        }

        public void Initialize()
        {
            _disposableBag.Add(_installerStageActions.RegisterAction(TrackOpenEvent, InstallerStage.StartupNotPresent,
                InstallerStage.StartupPresent, InstallerStage.StartupUpgrade));

            // Start and end go through the installer action tracker as installer_event, while the
            // open event goes through InstallerOpenEventTracker.
            _disposableBag.Add(_installerStageActions.RegisterAction(TrackStartEvent, InstallerStage.Processing));

            _disposableBag.Add(_installerStageActions.RegisterAction(TrackEndEvent, InstallerStage.Finished,
                InstallerStage.Error));
        }

        public void Dispose()
        {
            _disposableBag.Dispose();
        }

        /// <summary>
        /// Declared async void because the stage callback returns nothing. ConfigureAwait(false)
        /// lets the continuation run without returning to the caller's context. When no notes could
        /// be collected, the open event is sent with null.
        /// </summary>
        private async void TrackOpenEvent(object data)
        {
            var payloadNotes = await GetPayloadNotesAsync().ConfigureAwait(false);
            _installerOpenEventTracker.TrackOpenEvent(payloadNotes);
        }

        private void TrackStartEvent(object data)
        {
            // Start does not reset the stopwatch, so elapsed time keeps accumulating if Processing
            // is raised more than once.
            _stopwatch.Start();

            var payloadNotes = new Dictionary<string, object>();

            payloadNotes["tornetor_migration"] = ReadTornetorMigrationValue();

            _installerActionTracker.TrackAction("start", payloadNotes);
        }

        private void TrackEndEvent(object data)
        {
            _stopwatch.Stop();

            var payloadNotes = new Dictionary<string, object>
            {
                ["error_code"] = _applyResult.Status & 0xFFFF,
                ["error"] = _errorResult.ErrorData?.ErrorCode.ToString(CultureInfo.InvariantCulture) ?? "0",
                ["reason"] = _errorResult.ErrorData?.ErrorReason ?? string.Empty,
                ["reason_detail"] = _errorResult.ErrorData?.ErrorDescription ?? string.Empty,
                ["duration"] = _stopwatch.ElapsedMilliseconds,
                ["tornetor_migration"] = ReadTornetorMigrationValue()
            };

            // This test uses the full status, not the masked error_code. A status of 0x10000
            // reports error_code 0 yet still adds the bundle size and MD5 under extra.
            if (_applyResult.Status != 0)
            {
                payloadNotes.Add("extra", new Dictionary<string, object>
                {
                    ["length"] = _bundleProperties.SizeInBytes,
                    ["md5"] = _bundleProperties.MD5
                });
            }

            _installerActionTracker.TrackAction("end", payloadNotes);
        }

        /// <summary>
        /// Returns null rather than an empty dictionary in three cases: there is no source path,
        /// the file does not exist, or both metadata reads added nothing.
        /// </summary>
        private async Task<IDictionary<string, object>> GetPayloadNotesAsync()
        {
            var source = _bundleProperties.OriginalSource;
            if (string.IsNullOrEmpty(source))
            {
                return null;
            }

            var fileInfo = new FileInfo(source);

            if (!fileInfo.Exists)
            {
                return null;
            }

            var notes = new Dictionary<string, object>();

            // A failure here skips both timestamp notes but still lets the zone identifier be read
            // below.
            try
            {
                var fileCreatedTs = _fileMetadataProvider.GetFileCreationTime(source).ToUnixTimeMilliseconds();
                var fileLastWriteTs = _fileMetadataProvider.GetFileLastWriteTime(source).ToUnixTimeMilliseconds();

                notes["file_created_ts"] = fileCreatedTs;
                // download_duration is last write minus creation, in Unix milliseconds. For
                // example, created at 1000 and last written at 4500 gives 3500.
                notes["download_duration"] = fileLastWriteTs - fileCreatedTs;
            }
            catch (Exception e)
            {
                _logger.Log("Can't determine installer file creation/last access time due to error occurred: {0}", e);
            }

            try
            {
                var zoneIdentifierMetadata = await _fileMetadataProvider.GetFileZoneIdentifierMetadataAsync(source)
                    .ConfigureAwait(false);

                // A null metadata result adds no zone notes and is not logged.
                if (zoneIdentifierMetadata is not null)
                {
                    notes["zone_id"] = zoneIdentifierMetadata.ZoneId;
                    notes["referrer_url"] = zoneIdentifierMetadata.Referrer;
                    notes["host_url"] = zoneIdentifierMetadata.Host;
                }
            }
            catch (IOException)
            {
                _logger.Log(
                    "Can't determine installer zone identifier since the file doesn't have such alternative stream");
            }
            catch (Exception e)
            {
                _logger.Log("Can't determine installer zone identifier due to error occurred: {0}", e);
            }

            return notes.Count == 0 ? null : notes;
        }

        private string ReadTornetorMigrationValue()
        {
            // Starts as false, so any of these reports "false": a missing key, a missing value, a
            // zero value, or a read or conversion error.
            bool isValueSet = false;

            try
            {
                using var uninstallRegistryKey = _registryKeyCatalog.OpenUserSoftwareProductKey();

                if (uninstallRegistryKey != null)
                {
                    var value = uninstallRegistryKey.GetValue("tornetor_migration");
                    if (value != null)
                    {
                        // Any nonzero number counts as set, such as 1 or 2. The string "0"
                        // converts to 0 and stays false, and a non-numeric string throws and is
                        // logged.
                        isValueSet = Convert.ToInt32(value, CultureInfo.InvariantCulture) != 0;
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Log("Error reading tornetor migration value from registry: {0}", e);
            }

            return isValueSet ? "true" : "false";
        }
    }
}
