/*
 * Base for file scanners that delegate the actual scanning to a scan service. ScanFile runs
 * ScanFileInternal through the inherited Execute. Files with a quarantine disposition are returned
 * as quarantined without being scanned. Otherwise the service scans the file with the subclass's
 * ScannerType, and the returned code chooses the log level. A quarantine failure is also tracked
 * as an event. During the scan, the service reports detections through OnEventHandler, which
 * raises ThreatDetected for malware only.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Calvotor.Abstractions;
using Calvotor.Abstractions.Quarantine;
using Calvotor.Aura.Communicator;
using Calvotor.Aura.Communicator.Communication.Models;
using Calvotor.Aura.Communicator.Models;
using Calvotor.Aura.Communicator.Services;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.IO;
using Microsoft.Extensions.Logging;
using Foundation.Tracking;
using Calvotor.Aura.Scanner.Tracking;

namespace Calvotor.Aura.Scanner;

internal abstract class FileScannerInstanceBase : ScannerInstanceBase, IFileScannerInstance
{
    /// <summary>
    /// Passed to the scan service on every call, so one flow serves each concrete scanner kind.
    /// </summary>
    protected abstract ScannerType ScannerType { get; }

    public event EventHandler<ThreatDetectedEventArgs> ThreatDetected;

    public ScanFileResult ScanFile(FileScanItem file, CancellationToken token) =>
        Execute(() => ScanFileInternal(file, token));

    private readonly ILogger _logger;
    private readonly IScanService _scanService;
    private readonly IQuarantineDispositionProvider _dispositionProvider;
    private readonly IMetaEventTracker _eventTracker;
    /// <summary>
    /// Created once in the constructor, so each scan passes the same delegate instead of converting
    /// the method group on every call.
    /// </summary>
    private readonly Action<ScanDetect> _eventHandler;

    protected FileScannerInstanceBase(
        ILogger<FileScannerInstanceBase> logger,
        IScanService scanService,
        IQuarantineDispositionProvider dispositionProvider,
        IMetaEventTracker eventTracker)
    {
        // Each dependency is checked up front, so a missing one fails at construction rather than
        // in the middle of a scan.
        Check.NotNull(logger, nameof(logger));
        Check.NotNull(scanService, nameof(scanService));
        Check.NotNull(dispositionProvider, nameof(dispositionProvider));
        Check.NotNull(eventTracker, nameof(eventTracker));

        _logger = logger;
        _scanService = scanService;
        _dispositionProvider = dispositionProvider;
        _eventTracker = eventTracker;
        _eventHandler = OnEventHandler;
    }

    private ScanFileResult ScanFileInternal(FileScanItem file, CancellationToken token)
    {
        // if file is quarantined, skip the scanning.
        if (_dispositionProvider.HasDisposition(file.FilePath))
        {
            // Returning here skips the service call, the timing, the logging and the event
            // tracking entirely.
            return ScanFileResult.ETR_Quarantined;
        }

        // Only the service call is timed, and the elapsed time appears in every log branch below.
        var sw = Stopwatch.StartNew();
        // Detections arrive through _eventHandler while this call runs, before the result code is
        // returned.
        var result = _scanService.ScanFile(file.FilePath, ScannerType, file.ScannerCallType, _eventHandler, token);
        sw.Stop();

        switch (result)
        {
            case ScanFileResult.ETR_Success:
            {
                // Checking IsEnabled first avoids building the log arguments, including boxing the
                // elapsed TimeSpan, when Debug is off.
                if (_logger.IsEnabled(LogLevel.Debug))
                {
                    _logger.LogDebug(
                        "File scan completed. [File: {File}, Duration: {Duration}]",
                        file, sw.Elapsed);
                }

                break;
            }
            case ScanFileResult.ETR_GenericFailure:
            {
                // Ignore logging error if the scan is cancelled.
                if (token.IsCancellationRequested)
                {
                    // A cancelled scan comes back as ETR_GenericFailure, so the token state is the
                    // only way to tell cancellation from a real error.
                    if (_logger.IsEnabled(LogLevel.Debug))
                    {
                        _logger.LogDebug(
                            "File scan cancelled. [File: {File}, Duration: {Duration}]",
                            file, sw.Elapsed);
                    }
                }
                else
                {
                    if (_logger.IsEnabled(LogLevel.Error))
                    {
                        _logger.LogError(
                            "File scan error. [File: {File}, Duration: {Duration}]",
                            file, sw.Elapsed);
                    }
                }

                break;
            }
            // These codes are expected outcomes rather than faults, so they are logged only at
            // Debug.
            case ScanFileResult.ETR_TimeoutReached:
            case ScanFileResult.ETR_FileFormatNotSupported:
            case ScanFileResult.ETR_InsufficientDiskSpace:
            case ScanFileResult.ETR_FileExcluded:
            case ScanFileResult.ETR_LowBattery:
            case ScanFileResult.ETR_ECS_Timeout:
            case ScanFileResult.ETR_QuarantineFailure:
            case ScanFileResult.ETR_PdmFailure:
            {
                if (_logger.IsEnabled(LogLevel.Debug))
                {
                    _logger.LogDebug(
                        "File scan completed, with possible errors: {Result}. [File: {File}, Duration: {Duration}]",
                        result, file, sw.Elapsed);
                }

                break;
            }
            // A network failure still produces a completed scan, which the message reports as
            // running in offline mode.
            case ScanFileResult.ETR_CloudInternetProblem:
            {
                if (_logger.IsEnabled(LogLevel.Debug))
                {
                    _logger.LogDebug(
                        "File scan completed in offline mode due to network failure: {Result}. [File: {File}, Duration: {Duration}]",
                        result, file, sw.Elapsed);
                }

                break;
            }
            // Any code not listed above, including ETR_Quarantined if the service returns it, is
            // logged at Warning for investigation.
            default:
            {
                if (_logger.IsEnabled(LogLevel.Warning))
                {
                    _logger.LogWarning(
                        "File scan completed, with possible errors: {Result}. Please investigate. [File: {File}, Duration: {Duration}]",
                        result, file, sw.Elapsed);
                }

                break;
            }
        }

        // Only a quarantine failure is tracked as an event. Its ScanResult is the enum name, here
        // "ETR_QuarantineFailure".
        if (result == ScanFileResult.ETR_QuarantineFailure)
        {
            _eventTracker.Track(new FileScanResultEvent
            {
                Action = ScanEventConstants.FileScanResultAction,
                FileName = LongPathHelper.TrimWin32LongPath(file.FilePath), // stripping long path prefix
                ScanResult = result.ToString()
            });
        }

        // The service's code is returned unchanged, whichever logging branch ran.
        return result;
    }

    private void OnEventHandler(ScanDetect e)
    {
        // Non-malware notifications are logged and dropped, so ThreatDetected fires only for
        // detections flagged as malware.
        if (!e.IsMalware)
        {
            _logger.LogWarning("Unexpected notification {Handler}: {Event}", nameof(OnEventHandler), e);
            return;
        }

        // SafeInvoke is used so that the handler's subscribers cannot change the scan result.
        ThreatDetected.SafeInvoke(this, new ThreatDetectedEventArgs(
            e.FilePath,
            e.MalwareName,
            e.DetectionSource.ToString(),
            e.UnpackerType,
            e.MD5Hash,
            e.PEHash,
            e.IsOnlineScanRequired,
            e.IsDetectionUnsafe,
            e.IsScopeCancellable,
            e.FileType));
    }
}
