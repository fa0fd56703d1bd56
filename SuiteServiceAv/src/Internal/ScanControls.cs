using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Calvotor.Abstractions.OnDemandScan;
using Foundation.Annotations;
using Foundation.Common.IO;
using Microsoft.Extensions.Logging;
using Suite.Common.Av;

namespace Suite.Service.Av.Internal
{
    /// <summary>
    /// Turns start, pause, resume and stop requests into calls on the on-demand scan controls,
    /// recording each request's metadata in the scan metadata store first; starting also writes the
    /// scan type and scheduled flag into the shared scan context.
    /// </summary>
    internal sealed class ScanControls : IScanControls
    {
        private readonly ILogger _logger;
        private readonly IOnDemandScanControls _onDemandScanControls;
        private readonly IOnDemandScanMetadataInternal _scanMetadata;
        private readonly IScanContext _scanContext;
        private readonly ILongPathHelper _longPathHelper;
        private readonly IDrivePathsProvider _drivePathsProvider;

        public ScanControls(
            ILogger<ScanControls> logger,
            IOnDemandScanControls onDemandScanControls,
            IOnDemandScanMetadataInternal scanMetadata,
            IScanContext scanContext,
            ILongPathHelper longPathHelper,
            IDrivePathsProvider drivePathsProvider)
        {
            _logger = Check.NotNull(logger, nameof(logger));
            _onDemandScanControls = Check.NotNull(onDemandScanControls, nameof(onDemandScanControls));
            _scanMetadata = Check.NotNull(scanMetadata, nameof(scanMetadata));
            _scanContext = Check.NotNull(scanContext, nameof(scanContext));
            _longPathHelper = Check.NotNull(longPathHelper, nameof(longPathHelper));
            _drivePathsProvider = Check.NotNull(drivePathsProvider, nameof(drivePathsProvider));
        }

        public async Task StartScanAsync(OnDemandScanType scanType, IReadOnlyCollection<string> paths, ScanActionMetadata metadata, bool isScheduled)
        {
            // The scheduled flag is written before the overload below runs, so it stays set even
            // when that start returns early or throws; nothing here resets it.
            _scanContext.IsScheduleScan = isScheduled;
            await StartScanAsync(scanType, paths, metadata).ConfigureAwait(false);
        }

        public async Task StartScanAsync(OnDemandScanType scanType, IReadOnlyCollection<string> paths, ScanActionMetadata metadata)
        {
            Check.NotNull(paths, nameof(paths));
            Check.NotNull(metadata, nameof(metadata));
            // Only Custom requires at least one path; Full and Quick may receive an empty
            // collection, and then scan their own locations.
            Check.Condition(() => scanType != OnDemandScanType.Custom || paths.Count > 0, "Invalid scanType/paths combination");
            // Once the check passes, an empty collection can only belong to a non-Custom type, and
            // it is replaced by that type's default locations; a type other than Quick or Full
            // gets an empty array and the start continues with no paths.
            if (paths.Count == 0)
            {
                paths = GetDefaultPaths(scanType);
            }

            _logger.LogTrace("Starting scan with scanType {scanType} for reson {reason}", scanType, metadata.Reason);

            // Only system-menu requests are filtered, and only when every path is missing; one
            // existing path lets the whole list through, missing ones included. All returns true
            // on an empty collection, so a system-menu start left with no paths is also skipped.
            if (metadata.Reason == AntivirusReason.SystemMenu && paths.All(p => !_longPathHelper.PathExists(p)))
            {
                _logger.LogDebug("Starting custom scan of non existing paths will be skipped. Paths: {paths}.",string.Join(", ", paths));
                return;
            }

            // Metadata and scan type are recorded before the engine is started, so they are
            // already set if StartAsync throws; unlike the other operations, start does not catch
            // InvalidOperationException.
            _scanMetadata.SetStartMetadata(metadata);
            
            _scanContext.ScanType = scanType;
            // The paths are copied into an immutable array, so the engine gets a fixed snapshot of
            // the list.
            await _onDemandScanControls.StartAsync(paths.ToImmutableArray()).ConfigureAwait(false);
        }

        public async Task ResumeScanAsync(ScanActionMetadata metadata)
        {
            Check.NotNull(metadata, nameof(metadata));
            _logger.LogTrace("Resuming scan for reason {reason}", metadata.Reason);
            // An InvalidOperationException from recording the metadata or from the engine is
            // logged and swallowed, so the caller sees a completed task; any other exception
            // reaches the caller.
            try
            {
                _scanMetadata.SetResumeMetadata(metadata);
                await _onDemandScanControls.ResumeAsync().ConfigureAwait(false);
            }
            catch (InvalidOperationException exception)
            {
                _logger.LogError(exception, "Error resuming scan");
            }
        }

        public async Task PauseScanAsync(ScanActionMetadata metadata)
        {
            Check.NotNull(metadata, nameof(metadata));
            _logger.LogTrace("Pausing scan for reason {reason}", metadata.Reason);

            // Same pattern as resume: metadata is recorded first and stays recorded if the pause
            // call fails with InvalidOperationException.
            try
            {
                _scanMetadata.SetPauseMetadata(metadata);
                await _onDemandScanControls.PauseAsync().ConfigureAwait(false);
            }
            catch (InvalidOperationException exception)
            {
                _logger.LogError(exception, "Error pausing scan");
            }
        }

        public async Task StopScanAsync(ScanActionMetadata metadata)
        {
            try
            {
                _scanMetadata.SetStopMetadata(metadata);
                // Stopping maps to cancelling the engine's scan, with the same logging and
                // swallowing of InvalidOperationException as pause and resume.
                await _onDemandScanControls.CancelAsync().ConfigureAwait(false);
            }
            catch (InvalidOperationException exception)
            {
                _logger.LogError(exception, "Error stopping scan");
            }
        }

        /// <summary>
        /// The locations of a quick or full scan given none: a quick scan covers the folders where
        /// programs drop and start files (the temporary and startup folders), a full scan every
        /// fixed and removable drive.
        /// </summary>
        private IReadOnlyCollection<string> GetDefaultPaths(OnDemandScanType scanType)
        {
            switch (scanType)
            {
                case OnDemandScanType.Quick:
                    // GetFolderPath returns an empty string for a folder the system does not have,
                    // and the filter drops those, so a quick scan gets between one and three
                    // locations.
                    return new[] { Path.GetTempPath(), Environment.GetFolderPath(Environment.SpecialFolder.CommonStartup), Environment.GetFolderPath(Environment.SpecialFolder.Startup) }
                        .Where(path => path.Length > 0)
                        .ToArray();
                case OnDemandScanType.Full:
                    // Each drive is reduced to its DriveLetter string, which is then passed to the
                    // engine as a scan root.
                    return _drivePathsProvider.GetSystemDrives().Select(drive => drive.DriveLetter).ToArray();
                default:
                    return Array.Empty<string>();
            }
        }
    }
}
