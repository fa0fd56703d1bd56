/*
 * Runs the scan service's ransomware check for one process name and file through the base class's
 * Execute, timing the call. It logs according to the returned detection type and cross-checks that
 * type against the result's IsMalware flag. It raises ThreatDetected whenever the result reports
 * malware, whatever the detection type. The detection type from the service is returned to the
 * caller unchanged.
 */
using System;
using System.Diagnostics;
using Calvotor.Aura.Communicator.Communication.Models;
using Calvotor.Aura.Communicator.Services;
using Calvotor.Aura.Scanner;
using Foundation.Annotations;
using Foundation.AuraPlatform;
using Foundation.Common;
using Foundation.Logging;
using Microsoft.Extensions.Logging;

namespace Calvotor.Aura.Scanner.OnAccessScan
{
    internal class RansomwareScannerInstance : ScannerInstanceBase, IRansomwareScannerInstance
    {
        private readonly ILogger _logger;
        private readonly IScanService _scanService;

        /// <summary>
        /// Handlers receive the file path, malware name, hashes and flags copied from the scan
        /// result.
        /// </summary>
        public event EventHandler<ThreatDetectedEventArgs>? ThreatDetected;

        public RansomwareScannerInstance(ILogger<RansomwareScannerInstance> logger, IScanService scanService)
        {
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(scanService, nameof(scanService));

            _logger = logger;
            _scanService = scanService;
        }
        public RansomwareDetectionType ScanProcessForRansomware(RansomwareScanItem item)
        {
            // The work runs inside the inherited Execute, and the value it gives back is returned.
            return Execute(() => ScanProcessForRansomwareInternal(item));
        }

        private RansomwareDetectionType ScanProcessForRansomwareInternal(RansomwareScanItem itemsToScan)
        {
            var timer = Stopwatch.StartNew();
            // Only the process name and file are passed; the item's ProcessId is not used by the
            // scan.
            var detectionType = _scanService.ScanProcessForRansomware(itemsToScan.ProcessName, itemsToScan.File, out var scanResult);
            timer.Stop();

            switch (detectionType)
            {
                case RansomwareDetectionType.NotDetected:
                    _logger.LogDebug("Ransomware tool said that there was no ransomware in the {ItemsToScan} during {CheckTime}", itemsToScan, timer.Elapsed);
                    break;
                case RansomwareDetectionType.NeedRealtimeCheck:
                case RansomwareDetectionType.NeedQuarantine:
                case RansomwareDetectionType.NeedTerminate:
                    _logger.LogInformation("Ransomware tool said that scanning of the {ItemsToScan} is needed. {Result} during {CheckTime}", detectionType, scanResult, itemsToScan, timer.Elapsed);
                    break;
                case RansomwareDetectionType.ToolFailed:
                    _logger.LogError("Ransomware scanner failed to perform it's work during AntiRansomware on access scan.");
                    break;
                default:
                    // Any detection type other than the five listed throws, so a new enum value
                    // must be added here.
                    throw new NotImplementedException($"Got unknown ransomware scanner result: {detectionType}");
            }

            // The left side is true only for NeedRealtimeCheck, NeedQuarantine and NeedTerminate.
            // A mismatch is logged when such a type comes without malware, or when NotDetected or
            // ToolFailed comes with malware. Example: NeedTerminate with IsMalware false gives
            // true == true, so it is logged.
            if ((detectionType is not RansomwareDetectionType.NotDetected and not RansomwareDetectionType.ToolFailed) == !scanResult.IsMalware)
            {
                _logger.LogError("Mismatch between {DetectionType} and {ScanResult}", detectionType, scanResult);
            }

            // The event depends only on IsMalware, so it also fires in the mismatch cases logged
            // above.
            if (scanResult.IsMalware)
            {
                ThreatDetected.SafeInvoke(this, new ThreatDetectedEventArgs(
                    scanResult.FilePath,
                    scanResult.MalwareName,
                    scanResult.DetectionSource.ToString(), 
                    scanResult.UnpackerType, 
                    scanResult.MD5Hash,
                    scanResult.PEHash,
                    scanResult.IsOnlineScanRequired,
                    scanResult.IsDetectionUnsafe,
                    scanResult.IsScopeCancellable,
                    scanResult.FileType));
            }

            return detectionType;
        }
    }
}
