/*
 * Handles scan results that report malware: it hands the scanner context a threat id and the file
 * details, then tries to quarantine the file. Each threat-handling step runs inside
 * EnterAccessAsync, which counts running handlers under a lock and keeps a reset event unsignalled
 * while any are running. Dispose relies on that event to wait for the running handlers to finish
 * before it releases its resources. On-access file results must first be admitted by the
 * moderator, and file results on both paths raise HandleFileScanResultCompleted whether they
 * succeed or fail. Ransomware results arrive with a threat id already assigned.
 */
namespace Calvotor.Aura.Scanner
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using Calvotor.Abstractions;
    using Calvotor.Abstractions.Quarantine;
    using Calvotor.Aura.Scanner.OnAccessScan;
    using Calvotor.Aura.Scanner.OnDemandScan;
    using Calvotor.Scanner.Quarantine;
    using Foundation.Common.Diagnostics;
    using Microsoft.Extensions.Logging;

    using ILogger = Microsoft.Extensions.Logging.ILogger;

    internal class ScanResultHandler :
        IOnAccessScanResultHandler,
        IOnDemandScanResultHandler,
        IDisposable
    {
        private readonly ILogger _logger;
        private readonly IQuarantineControlsInternal _quarantineControls;
        private readonly IOnAccessScanModerator _scanModerator;
        private readonly Calvotor.Scanner.Scanner.IThreatIdGenerator _threatIdGenerator;
        /// <summary>
        /// Guards both the handler count and the disposed flag, so that entering a handler and
        /// starting disposal cannot interleave.
        /// </summary>
        private readonly object _enterledGate;
        private readonly object _disposeGate;

        /// <summary>
        /// Starts signalled because no handlers are running at construction; it stays reset while
        /// the count is above zero.
        /// </summary>
        private readonly System.Threading.ManualResetEventSlim _completeEnterled;
        private readonly System.Threading.CancellationTokenSource _cts;

        /// <summary>
        /// Number of handlers currently inside EnterAccessAsync.
        /// </summary>
        private int _enterled;
        private bool _isDisposed;
        /// <summary>
        /// Backing delegate for the event; it is invoked after every file result, including results
        /// the moderator refuses.
        /// </summary>
        private EventHandler? _handleFileScanResultCompleted;

        public ScanResultHandler(
            Microsoft.Extensions.Logging.ILogger<ScanResultHandler> logger,
            IQuarantineControlsInternal quarantineControls,
            IOnAccessScanModerator scanModerator,
            Calvotor.Scanner.Scanner.IThreatIdGenerator threatIdGenerator)
        {
            _enterledGate = new object();
            _disposeGate = new object();
            _completeEnterled = new System.Threading.ManualResetEventSlim(true);
            _cts = new System.Threading.CancellationTokenSource();

            Foundation.Annotations.Check.NotNull(logger, nameof(logger));
            Foundation.Annotations.Check.NotNull(quarantineControls, nameof(quarantineControls));
            Foundation.Annotations.Check.NotNull(scanModerator, nameof(scanModerator));
            Foundation.Annotations.Check.NotNull(threatIdGenerator, nameof(threatIdGenerator));

            _logger = logger;
            _quarantineControls = quarantineControls;
            _scanModerator = scanModerator;
            _threatIdGenerator = threatIdGenerator;
        }

        public event EventHandler HandleFileScanResultCompleted
        {
            add => _handleFileScanResultCompleted += value;
            remove => _handleFileScanResultCompleted -= value;
        }

        public void Dispose()
        {
            // Serialises concurrent Dispose calls: a second caller blocks until the first has
            // waited and disposed, then returns at the flag check.
            lock (_disposeGate)
            {
                // Once the flag is set under this lock, no new handler can increment the count,
                // and handlers that already entered keep the event reset.
                lock (_enterledGate)
                {
                    if (_isDisposed)
                    {
                        return;
                    }

                    _isDisposed = true;
                }

                _cts.Cancel();
                // Blocks until the count returns to zero; for example, with two handlers running,
                // it waits until both have run their decrementing finally blocks.
                _completeEnterled.Wait();

                _cts.Dispose();
                _completeEnterled.Dispose();
            }
        }

        async Task IOnAccessScanResultHandler.HandleFileScanResultAsync(ScannerContext scannerContext, FileScanResult scanResult)
        {
            try
            {
                // A refused result skips the inner try, so Clear is not called, but the outer
                // finally still raises the event.
                if (!_scanModerator.TryStartScanResultHandling(scanResult))
                {
                    return;
                }

                try
                {
                    if (scanResult.IsMalware)
                    {
                        // After disposal this throws ObjectDisposedException, which escapes only
                        // after Clear and the event have run.
                        await EnterAccessAsync(async () =>
                        {
                            // Each malware file result gets a fresh id, whereas the ransomware
                            // path uses the id supplied by its caller.
                            var threatId = _threatIdGenerator.GenerateId();
                            scannerContext.ThreatDetectedHandler(
                                threatId,
                                scanResult.FileInfo,
                                scanResult.Malwares);

                            // The returned bool is not used; quarantine errors are logged inside,
                            // so only exceptions from ThreatDetectedHandler reach the caller.
                            await ProcessQuarantineAsync(scannerContext.ScannerId, threatId, scanResult.FileInfo, scanResult.Malwares).ConfigureAwait(false);
                        }).ConfigureAwait(false);
                    } // if
                }
                finally
                {
                    _scanModerator.Clear(scanResult);
                }
            }
            finally
            {
                _handleFileScanResultCompleted?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Same flow as the on-access handler, but without moderator admission or clearing.
        /// </summary>
        async Task IOnDemandScanResultHandler.HandleFileScanResultAsync(ScannerContext scannerContext, FileScanResult scanResult)
        {
            try
            {
                if (scanResult.IsMalware)
                {
                    await EnterAccessAsync(async () =>
                    {
                        var threatId = _threatIdGenerator.GenerateId();
                        scannerContext.ThreatDetectedHandler(
                            threatId,
                            scanResult.FileInfo,
                            scanResult.Malwares);

                        await ProcessQuarantineAsync(scannerContext.ScannerId, threatId, scanResult.FileInfo, scanResult.Malwares).ConfigureAwait(false);
                    }).ConfigureAwait(false);
                } // if
            }
            finally
            {
                _handleFileScanResultCompleted?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises no completion event, and exceptions from the threat handler propagate directly to
        /// the caller.
        /// </summary>
        async Task IOnAccessScanResultHandler.HandleRansomwareScanResultAsync(ScannerContext scannerContext, Guid threatId, RansomwareScanResult scanResult)
        {
            if (scanResult.IsMalware)
            {
                await EnterAccessAsync(async () =>
                {
                    scannerContext.ThreatDetectedHandler(
                        threatId,
                        scanResult.FileInfo,
                        scanResult.Malwares);

                    await ProcessQuarantineAsync(scannerContext.ScannerId, threatId, scanResult.FileInfo, scanResult.Malwares).ConfigureAwait(false);
                }).ConfigureAwait(false);
            } // if
        }

        private async Task EnterAccessAsync(Func<Task> handler)
        {
            lock (_enterledGate)
            {
                // Checking under the same lock that Dispose uses means a handler either enters
                // before the flag is set, and is then waited for, or throws.
                ThrowIfDisposed();

                ++_enterled;
                // Only the transition from zero to one resets the event; later entrants just
                // increment the count.
                if (_enterled == 1)
                {
                    _completeEnterled.Reset();
                }
            }

            try
            {
                await handler().ConfigureAwait(false);
            }
            finally
            {
                // Decrementing in finally ensures that a failing handler still releases its slot;
                // the transition from one to zero sets the event and unblocks Dispose.
                lock (_enterledGate)
                {
                    --_enterled;
                    if (_enterled == 0)
                    {
                        _completeEnterled.Set();
                    }
                }
            }
        }

        /// <summary>
        /// Reads the flag without locking, and is called here only while _enterledGate is held.
        /// </summary>
        private void ThrowIfDisposed()
        {
            if (_isDisposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
        }

        /// <summary>
        /// Returns true when Add completes and false when it throws; it never rethrows.
        /// </summary>
        private async Task<bool> ProcessQuarantineAsync(
            Guid scannerId,
            Guid threatId,
            AvFileInfo fileInfo,
            IReadOnlyCollection<AvMalwareInfo> threats)
        {
            try
            {
                await _quarantineControls.Add(scannerId, threatId, fileInfo, threats).ConfigureAwait(false);
                return true;
            }
            catch (QuarantineException ex)
            {
                // A QuarantineException is only logged, while any other exception is also reported
                // through ExceptionPolicy.
                _logger.LogError(ex, $"Failed to quarantine a file. FileInfo:{{FileInfo}}", fileInfo);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"An unexpected error has occurred. FileInfo:{{FileInfo}}", fileInfo);
                ExceptionPolicy.ReportException(ex);
            }

            return false;
        }
    }
}
