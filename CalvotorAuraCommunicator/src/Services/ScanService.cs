/*
 * Scans files and checks processes for ransomware through the communication service, and lets
 * callers pause and resume that work. Each public call goes through RunUnlessPaused, which takes a
 * read lock and checks the paused flag. When paused, the call either takes an early result from a
 * paused action, or drops the lock and blocks on a manual-reset event until Resume signals it.
 * Pause and Resume take the write lock in time-boxed attempts, so the flag and event change only
 * when no scan holds the read lock. A scan already running keeps its read lock until it finishes,
 * so Pause waits for it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Calvotor.Aura.Communicator.Communication;
using Calvotor.Aura.Communicator.Communication.Models;
using Calvotor.Aura.Communicator.Models;
using Foundation;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.IO;
using Microsoft.Extensions.Logging;

namespace Calvotor.Aura.Communicator.Services;

internal class ScanService : IScanService, IScanServiceControls, IDisposable
    {
        private readonly ICommunicationService _communicationService;

        private readonly ILogger<ScanService> _logger;

        private readonly IScanServiceSettings _settings;
        /// <summary>
        /// Starts signaled, so nothing blocks before the first Pause.
        /// </summary>
        private readonly ManualResetEvent _resumeEvent = new(true);
        private readonly ReaderWriterLockSlim _pauseLock = new();
        /// <summary>
        /// Written only under the write lock and read only under the read lock.
        /// </summary>
        private bool _isPaused;

        /// <summary>
        /// Returning true with a result ends the call at once while paused; returning false makes
        /// the caller wait for Resume.
        /// </summary>
        private delegate bool PausedAction<TResult>([MaybeNullWhen(false)] out TResult result);

        public ScanService(ICommunicationService communicationService, ILogger<ScanService> logger, IScanServiceSettings settings)
        {
            Check.NotNull(communicationService, "communicationService is null.");
            Check.NotNull(logger, "logger is null.");
            Check.NotNull(settings, "settings is null.");
            _communicationService = communicationService;
            _logger = logger;
            _settings = settings;
        }

        /// <summary>
        /// When paused, an Idle scan returns SkipScanPaused at once, while any other scanner type
        /// waits for Resume and then scans; the Success result is ignored because false is
        /// returned.
        /// </summary>
        public ScanFileResult ScanFile(string path, ScannerType scannerType, ScannerCallType scannerCallType, Action<ScanDetect> onDetect, CancellationToken cancellationToken)
        {
            return RunUnlessPaused(() =>
            {
                return ScanFileCore(path, scannerType, scannerCallType, onDetect, cancellationToken);
            }, ( out ScanFileResult result) =>
            {
                if (scannerType == ScannerType.Idle)
                {
                    result = ScanFileResult.SkipScanPaused;
                    return true;
                }

                result = ScanFileResult.Success;
                return false;
            });
        }

        /// <summary>
        /// No paused action is given, so this always waits out a pause. The lambda fills a captured
        /// local because an out parameter cannot be assigned inside a lambda.
        /// </summary>
        public RansomwareDetectionType ScanProcessForRansomware(string processPath, string filePath, out ScanDetect scanDetect)
        {
            ScanDetect? detect = null;
            RansomwareDetectionType detectionType = RunUnlessPaused(() =>
            {
                return CheckForRansomwareCore(processPath, filePath, out detect);
            });
            scanDetect = detect ?? throw new NullReferenceException("Ransomware check returned no detection.");
            return detectionType;
        }

        private ScanFileResult ScanFileCore(string path, ScannerType scannerType, ScannerCallType scannerCallType, Action<ScanDetect> onDetect, CancellationToken cancellationToken)
        {
            // Throws before any request is built if cancellation was already requested.
            cancellationToken.ThrowIfCancellationRequested();
            ScanInfo scanInfo = new ScanInfo
            {
                ScannerType = scannerType,
                Path = path.TrimWin32LongPath(),
                ScannerCallType = scannerCallType
            };
            // The communication service gets this same Ref, so the Abort set by the cancellation
            // callback is visible to the scan in progress.
            Ref<ScanState> scanState = new Ref<ScanState>(ScanState.None);
            using CancellationTokenRegistration x = cancellationToken.Register(()=>
            {
                // Disposing the registration when the method returns stops this callback from
                // firing after the scan has ended.
                _logger.LogDebug("Cancellation requested path {Path} scannerType {ScannerType}", path, scannerType);
                scanState.Value = ScanState.Abort;
            });
            // Each result from the communication service is converted and passed to onDetect.
            return _communicationService.ScanFile(scanInfo,
                scanResult =>
                {
                    _logger.LogTrace("{FunctionName} result {Result}.", nameof(_communicationService.ScanFile), scanResult);
                    ScanDetect o = ToScanDetect(scanResult);
                    onDetect(o);
                }, scanState);
        }

        private RansomwareDetectionType CheckForRansomwareCore(string processPath, string filePath, out ScanDetect scanDetect)
        {
            RansomwareDetectionType result = _communicationService.CheckForRansomware(processPath.TrimWin32LongPath(), filePath.TrimWin32LongPath(), out ScanFileStatus scanResult);
            scanDetect = ToScanDetect(scanResult);
            return result;
        }

        public void Pause()
        {
            _logger.LogTrace("Pausing scans");
            SetPaused(true);
            _logger.LogTrace("Paused scans");
        }

        public void Resume()
        {
            _logger.LogTrace("Resuming scans");
            SetPaused(false);
            _logger.LogTrace("Resumed scans");
        }

        public void Dispose()
        {
            _resumeEvent.Dispose();
            _pauseLock.Dispose();
        }

        private static ScanDetect ToScanDetect(ScanFileStatus status)
        {
            return new ScanDetect(status.FilePath, status.MalwareName, status.IsMalware, status.IsOnlineScanRequired,
                status.DetectionSource, status.MD5Hash, status.PEHash, status.IsDetectionUnsafe,
                status.IsScopeCancellable, status.FileType, status.UnpackerType);
        }

        /// <summary>
        /// The flag o records whether this thread holds the read lock, so the outer finally
        /// releases it exactly once. Taking and releasing the lock inside empty-try finally blocks
        /// keeps the lock state and the flag together, because finally blocks are not interrupted
        /// by asynchronous thread aborts.
        /// </summary>
        private TResult RunUnlessPaused<TResult>(Func<TResult> action, PausedAction<TResult>? pausedAction = null)
        {
            bool o = false;
            try
            {
                while (true)
                {
                    try
                    {
                    }
                    finally
                    {
                        _pauseLock.EnterReadLock();
                        o = true;
                    }

                    if (!_isPaused)
                    {
                        break;
                    }

                    // Returns with the read lock still held; the outer finally releases it.
                    if (pausedAction?.Invoke(out TResult x) == true)
                    {
                        return x;
                    }

                    try
                    {
                    }
                    finally
                    {
                        o = false;
                        _pauseLock.ExitReadLock();
                    }

                    // Waiting happens outside the lock so Resume can take the write lock. After
                    // waking, the loop takes the lock again and rechecks the flag, because Pause
                    // may have run again.
                    _resumeEvent.WaitOne();
                }

                // The action runs under the read lock, so Pause blocks until it returns.
                return action();
            }
            finally
            {
                if (o)
                {
                    _pauseLock.ExitReadLock();
                }
            }
        }

        /// <summary>
        /// Retries TryEnterWriteLock with no attempt limit, logging a warning and spinning after
        /// each timeout. With the default one-second timeout, a scan lasting 3.5 s causes three
        /// warnings and success on attempt 4. The lock allows no recursion, so this must not run on
        /// a thread holding the read lock, such as inside a scan callback.
        /// </summary>
        private void SetPaused(bool pause)
        {
            bool shouldLock = pause;
            bool isAcquired = false;
            try
            {
                int attempts = 1;
                var spinWait = new SpinWait();
                do
                {
                    try
                    {
                    }
                    finally
                    {
                        TimeSpan pauseAttemptDurationSpan = _settings.PauseAttemptDuration;
                        if (_pauseLock.TryEnterWriteLock(pauseAttemptDurationSpan))
                        {
                            isAcquired = true;
                            _logger.LogDebug("{UpdateState} permit for scan service in {PauseAttemptDuration} after {Attempts}", GetPermitAction(), pauseAttemptDurationSpan, attempts);
                        }
                        else
                        {
                            _logger.LogWarning("Failed to {FunctionName} permit for scan service in {PauseAttemptDuration} after {Attempts}", GetPermitAction(), pauseAttemptDurationSpan, attempts);
                            attempts++;
                            spinWait.SpinOnce();
                        }
                    }
                } while (!isAcquired);
                // Pausing resets the event so later scans block. Resuming sets it, which releases
                // every waiting thread back into its loop.
                if (shouldLock)
                {
                    _resumeEvent.Reset();
                    _isPaused = true;
                    return;
                }
                _resumeEvent.Set();
                _isPaused = false;
            }
            finally
            {
                if (isAcquired)
                {
                    _pauseLock.ExitWriteLock();
                }
            }

            string GetPermitAction()
            {
                if (!shouldLock)
                {
                    return "release";
                }
                return "acquire";
            }
        }
    }
