/*
 * Runs one local scan with a callback attached to the scanner instance's ThreatDetected event, so
 * that each detection is either recorded at once or checked online by its hashes before it is
 * recorded. Both entry points share the same flow: build a callback around a linked cancellation
 * source, subscribe it, scan, unsubscribe, then gather the online lookup tasks the callback
 * started. The file path awaits those tasks before it returns. The ransomware path returns at once
 * and hands back a deferred function that waits for them. Recording any threat cancels the linked
 * source, which stops the local scan and any pending lookups.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Microsoft.Extensions.Logging;
using Foundation.Tracking;
using Calvotor.Abstractions;
using Calvotor.Aura.Communicator.Communication.Models;
using Calvotor.Aura.Scanner.OnAccessScan;
using Calvotor.Aura.Scanner.OnlineScan;
using Calvotor.Aura.Scanner.Tracking;

namespace Calvotor.Aura.Scanner
{
    /// <summary>
    /// This class reacts on <see cref="ThreatDetectedEventArgs"/> and uses <see cref="IOnlineScanner"/> to get addition/verification about threat.
    /// There are next outcomes (after <see cref="ScanFileAndVerifyOnlineAsync"/> or <see cref="StartScanRansomwareAndVerifyOnline"/>):
    /// 1) Online service detects a threat - <see cref="OnlineScannerProxy"/> adds additional info about confirmation (<see cref="AvMalwareInfoExtensions.AddOnlineDetectionSource"/>);
    /// 2) Online service does not detect a threat - <see cref="OnlineScanOperationResult.Safe"/> and <see cref="OnlineScanOperationResult.Unknown"/> will be ignored and not reported to GUI;
    /// 3) Scan operation is aborted due to timeout or cancellation - <see cref="OnlineScanOperationResult.None"/>, threat discovered by local engine will be reported to GUI only if the detection is unsafe.
    /// </summary>
    internal class OnlineScannerProxy : IFileOnlineScannerProxy, IRansomwareOnlineScannerProxy
    {
        private readonly Microsoft.Extensions.Logging.ILogger _logger;
        private readonly IOnlineScanner _onlineScanner;
        private readonly IMetaEventTracker _eventTracker;

        public OnlineScannerProxy(ILogger<OnlineScannerProxy> logger, IOnlineScanner onlineScanner, IMetaEventTracker eventTracker)
        {
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(onlineScanner, nameof(onlineScanner));
            Check.NotNull(eventTracker, nameof(eventTracker));

            _logger = logger;
            _onlineScanner = onlineScanner;
            _eventTracker = eventTracker;
        }

        public async Task<FileScanResult> ScanFileAndVerifyOnlineAsync(IFileScannerInstance scannerInstance, FileScanItem file,
            Func<ThreatDetectedEventArgs, OnlineScanPriority> getPriority, TimeSpan onlineScanTimeout, CancellationToken token)
        {
            // A linked source lets the proxy cancel its own work when a threat is recorded without
            // cancelling the caller's token, while the caller's token still cancels this scan;
            // `using` disposes it only after the awaits below.
            using var cancelTokenSource = CancellationTokenSource.CreateLinkedTokenSource(token);
            // The false flag is passed to ToMalwareInfo for every threat of a file scan, and the
            // ransomware path passes true.
            var onlineScannerProxyCallback = new OnlineScannerProxyCallback(_logger, _onlineScanner, _eventTracker, getPriority, onlineScanTimeout,
                cancelTokenSource, false);

            // The subscription is made before ScanFile so that detections raised during the scan
            // reach the callback, and it is removed in finally so that later scans on the same
            // instance do not call this callback.
            scannerInstance.ThreatDetected += onlineScannerProxyCallback.OnScannerOnThreatDetected;
            ScanFileResult scanResult;
            try
            {
                scanResult = scannerInstance.ScanFile(file, cancelTokenSource.Token);
            }
            catch
            {
                // On failure, online lookups already started are cancelled but not awaited before
                // the exception is rethrown.
                cancelTokenSource.Cancel();
                throw;
            }
            finally
            {
                scannerInstance.ThreatDetected -= onlineScannerProxyCallback.OnScannerOnThreatDetected;
            }

            // Waiting only happens while some lookup is still running; WhenAll rethrows any fault
            // other than the cancellation and timeout that the lookup task catches itself.
            if (onlineScannerProxyCallback.OnlineScanTasks.Any(p => !p.IsCompleted))
            {
                await Task.WhenAll(onlineScannerProxyCallback.OnlineScanTasks).ConfigureAwait(false);
            }

            // Threats comes from a concurrent bag, so it may be empty and has no defined order.
            return new FileScanResult(scanResult, new AvFileInfo(file.FilePath, AvFileType.RealTime), onlineScannerProxyCallback.Threats);
        }

        public bool StartScanRansomwareAndVerifyOnline(IRansomwareScannerInstance scannerInstance, RansomwareScanItem item,
            Func<ThreatDetectedEventArgs, OnlineScanPriority> getPriority, TimeSpan onlineScanTimeout, CancellationToken token,
            out RansomwareDetectionType scanResult, out Func<RansomwareScanResult> scanEnd)
        {
            // There is no `using` here because the source must outlive this method; it is disposed
            // either in the catch below or in the function that runs at scan end.
            var cancelTokenSource = CancellationTokenSource.CreateLinkedTokenSource(token);
            var onlineScannerProxyCallback = new OnlineScannerProxyCallback(_logger, _onlineScanner, _eventTracker, getPriority, onlineScanTimeout,
                cancelTokenSource, true);

            RansomwareScanResult result = null;
            RansomwareDetectionType detectionType;
            scannerInstance.ThreatDetected += onlineScannerProxyCallback.OnScannerOnThreatDetected;
            try
            {
                detectionType = scannerInstance.ScanProcessForRansomware(item);
            }
            catch
            {
                cancelTokenSource.Cancel();
                cancelTokenSource.Dispose();
                throw;
            }
            finally
            {
                scannerInstance.ThreatDetected -= onlineScannerProxyCallback.OnScannerOnThreatDetected;
            }

            // This is computed once, right after the local scan, and decides both the return value
            // and whether the scan-end function blocks.
            var haveOnlineScanTasks = onlineScannerProxyCallback.OnlineScanTasks.Any(p => !p.IsCompleted);
            scanResult = detectionType;

            // This local function captures result, detectionType and the callback; because result
            // is cached, repeated calls return the same object and dispose the source only once.
            RansomwareScanResult RansomwareEnd()
            {
                if (result == null)
                {
                    try
                    {
                        if (haveOnlineScanTasks)
                        {
                            // The wait ignores the caller's token; each lookup is bounded by its
                            // own timeout and the linked token, and a faulted task surfaces as an
                            // AggregateException after finally disposes the source.
                            Task.WaitAll(onlineScannerProxyCallback.OnlineScanTasks.ToArray(), CancellationToken.None);
                        }
                    }
                    finally
                    {
                        cancelTokenSource.Dispose();
                    }

                    // When no threat was recorded, any local verdict is downgraded. For example,
                    // if the local scan returned a non-None type but every online check answered
                    // Safe, the final result carries None.
                    var isThreatNotVerify = onlineScannerProxyCallback.Threats.IsEmpty;
                    // Все угрозы не верифицированы и они относятся к Suspicious
                    if (isThreatNotVerify && detectionType != RansomwareDetectionType.None)
                        detectionType = RansomwareDetectionType.None;
                    result = new RansomwareScanResult(detectionType, new AvFileInfo(item.ProcessName, AvFileType.RealTime), onlineScannerProxyCallback.Threats);
                }

                return result;
            }

            // The caller must call scanEnd to obtain the final result and to release the token
            // source.
            scanEnd = RansomwareEnd;

            // True means online verification was still running at return, and the scanResult out
            // value is the local verdict before any downgrade.
            return haveOnlineScanTasks;
        }

        /// <summary>
        /// Represents a wrapper around <see cref="IOnlineScanner"/>.
        /// </summary>
        private class OnlineScannerProxyCallback
        {
            /// <summary>
            /// One instance serves exactly one scan call, and its threats and tasks belong to that
            /// call.
            /// </summary>
            private readonly Microsoft.Extensions.Logging.ILogger _logger;
            private readonly IOnlineScanner _onlineScanner;
            private readonly IMetaEventTracker _eventTracker;
            private readonly Func<ThreatDetectedEventArgs, OnlineScanPriority> _getPriority;
            private readonly TimeSpan _onlineScanTimeout;
            private readonly CancellationTokenSource _cancelTokenSource;
            /// <summary>
            /// These are concurrent bags because the event handler and the finishing lookup tasks
            /// can add to them from different threads.
            /// </summary>
            private readonly ConcurrentBag<AvMalwareInfo> _threats;
            private readonly ConcurrentBag<Task> _onlineScanTasks;
            private readonly bool _needAddMalwareRansomware;

            public OnlineScannerProxyCallback(Microsoft.Extensions.Logging.ILogger logger,
                IOnlineScanner onlineScanner,
                IMetaEventTracker eventTracker,
                Func<ThreatDetectedEventArgs, OnlineScanPriority> getPriority,
                TimeSpan onlineScanTimeout,
                CancellationTokenSource cancelTokenSource,
                bool needAddMalwareRansomware)
            {
                _threats = new ConcurrentBag<AvMalwareInfo>();
                _onlineScanTasks = new ConcurrentBag<Task>();
                _logger = logger;
                _onlineScanner = onlineScanner;
                _eventTracker = eventTracker;
                _getPriority = getPriority;
                _onlineScanTimeout = onlineScanTimeout;
                _cancelTokenSource = cancelTokenSource;
                _needAddMalwareRansomware = needAddMalwareRansomware;
            }

            public ConcurrentBag<AvMalwareInfo> Threats => _threats;

            public ConcurrentBag<Task> OnlineScanTasks => _onlineScanTasks;

            /// <summary>
            /// Each detection takes one of three routes: it is recorded directly, it is handled as
            /// unverifiable because it has no MD5, or it gets an online lookup.
            /// </summary>
            public void OnScannerOnThreatDetected(object sender, ThreatDetectedEventArgs args)
            {
                // No online check is required, so the threat is recorded immediately, which also
                // cancels the rest of the scan.
                if (!args.IsOnlineScanRequired)
                {
                    AddDetectedThreat(args.ToMalwareInfo(_needAddMalwareRansomware));
                    return;
                }

                // Without an MD5 the online service cannot be queried, so the event is logged and
                // tracked.
                if (string.IsNullOrEmpty(args.MD5Hash))
                {
                    _logger.LogError("MD5Hash is null {ThreatDetectedEventArgs}", args);

                    _eventTracker.Track(new HashEmptyEvent()
                    {
                        Action = "CheckingScanItemBeforeScanning",
                        FilePath = args.FilePath,
                        MalwareName = args.MalwareName,
                        DetectionSource = args.DetectionSource,
                        UnpackerType = args.UnpackerType,
                        MD5Hash = args.MD5Hash,
                        PEHash = args.PEHash,
                        IsOnlineScanRequired = args.IsOnlineScanRequired,
                        IsDetectionUnsafe = args.IsDetectionUnsafe,
                        IsScopeCancellable = args.IsScopeCancellable,
                        FileType = args.FileType.ToString()
                    });
                    // Only unsafe detections are kept, the same rule that ResultVerdict applies
                    // when no online answer arrives.
                    if (args.IsDetectionUnsafe)
                    {
                        AddDetectedThreat(args.ToMalwareInfo(_needAddMalwareRansomware));
                    }
                    return;
                }

                try
                {
                    // The lookup runs in the background; the local scan continues without waiting
                    // for it.
                    OnlineScanTasks.Add(ScanProcessWithIsDetectionUnsafe(args));
                }
                catch (OperationCanceledException)
                {
                    // A cancellation while starting the lookup is settled with a default result,
                    // the same path a timed-out lookup takes.
                    ResultVerdict(args, default);
                }
            }

            /// <summary>
            /// Recording any threat cancels the shared token, so the local scan and the pending
            /// lookups stop, and lookups cut short this way fall through to the unsafe-only rule.
            /// </summary>
            private void AddDetectedThreat(AvMalwareInfo malwareInfo)
            {
                Threats.Add(malwareInfo);
                _cancelTokenSource.Cancel();
            }

            /// <summary>
            /// Only cancellation and timeout are turned into a default result; any other exception
            /// faults the task and reaches WhenAll or WaitAll.
            /// </summary>
            private async Task ScanProcessWithIsDetectionUnsafe(ThreatDetectedEventArgs args)
            {
                OnlineScanResult onlineScanResult;
                try
                {
                    onlineScanResult = await _onlineScanner.ScanAsync(args.MD5Hash, args.PEHash, args.FileType, _getPriority(args),
                            _onlineScanTimeout, _cancelTokenSource.Token).ConfigureAwait(false);
                }
                catch (Exception ex) when (ex is OperationCanceledException || ex is TimeoutException)
                {
                    onlineScanResult = default;
                }
                ResultVerdict(args, onlineScanResult);
            }

            /// <summary>
            /// This decides whether a detection is kept, according to the online answer.
            /// </summary>
            internal void ResultVerdict(ThreatDetectedEventArgs args, OnlineScanResult onlineScanResult)
            {
                switch (onlineScanResult.OperationResult)
                {
                    // When there is no online answer, only detections marked unsafe are recorded.
                    case OnlineScanOperationResult.None:
                        // Add detections because args.IsDetectionUnsafe = true
                        if (args.IsDetectionUnsafe)
                            AddDetectedThreat(args.ToMalwareInfo(_needAddMalwareRansomware).AddOnlineDetectionSource(onlineScanResult));
                        break;
                    // A confirmed threat is always recorded, enriched with the online detection
                    // source.
                    case OnlineScanOperationResult.Threat:
                        AddDetectedThreat(args.ToMalwareInfo(_needAddMalwareRansomware).AddOnlineDetectionSource(onlineScanResult));
                        break;
                    // Unknown and Safe drop the detection entirely.
                    case OnlineScanOperationResult.Unknown:
                    case OnlineScanOperationResult.Safe:
                        // do not add and do not report threat - ignore
                        break;
                    // Any other value throws, which faults the lookup task and fails the
                    // surrounding wait.
                    default:
                        throw new NotImplementedException($"Not supported https://wiki.example/wiki/AE-2359). OnlineScanResult = ({onlineScanResult})");
                }
            }
        }
    }
}
