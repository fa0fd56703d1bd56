/*
 * Keeps two consent flags in the consent historian in step with on-demand scans and the
 * quarantine, and records whether the latest on-demand scan found threats. Initialize seeds
 * ThreatsFound from the current scan data, subscribes to scan start, completion and cancellation
 * and to quarantine changes, then calls Reset. Dispose removes the same handlers. The result flag
 * is acquired when a scan starts or is canceled and reset when one completes. The attention flag
 * is reset while the quarantine holds items and acquired once it is empty.
 */
using System;
using System.Collections.Specialized;
using Foundation.Annotations;
using Foundation.Composition;
using Microsoft.Extensions.Logging;
using Suite.Client.Consent;
using Suite.Common.Av;

namespace Suite.Client.Av.Presentation.Workflows.Scan
{
    internal sealed class ScanWorkflowState : IInitializable, IDisposable
    {
        private readonly ICurrentScanData _currentScanData;
        private readonly IQuarantine _quarantine;
        private readonly ILogger<ScanWorkflowState> _logger;
        private readonly IScanEvents _scanEvents;
        private readonly IUserConsentHistorian _userConsentHistorian;

        private bool _threatsFound;

        public ScanWorkflowState(
            IScanEvents scanEvents,
            IUserConsentHistorian userConsentHistorian,
            ICurrentScanData currentScanData,
            IQuarantine quarantine,
            ILogger<ScanWorkflowState> logger)
        {
            Check.NotNull(scanEvents, nameof(scanEvents));
            Check.NotNull(userConsentHistorian, nameof(userConsentHistorian));
            Check.NotNull(currentScanData, nameof(currentScanData));
            Check.NotNull(quarantine, nameof(quarantine));
            Check.NotNull(logger, nameof(logger));

            _scanEvents = scanEvents;
            _userConsentHistorian = userConsentHistorian;
            _currentScanData = currentScanData;
            _quarantine = quarantine;
            _logger = logger;
        }

        /// <summary>
        /// True only while the result flag is not acquired, which means a non-on-access scan has
        /// completed and no later start, cancel or Reset has acquired the flag again.
        /// </summary>
        public bool ShouldDisplayScanResults => !_userConsentHistorian.HasAcquired(UserConsentIdentities.AntivirusShowOnDemandScanResult);

        public bool ThreatsFound { get => _threatsFound; private set => _threatsFound = value; }

        public void Dispose()
        {
            _scanEvents.Started -= HandleScanStarted;
            _scanEvents.Completed -= HandleScanCompleted;
            _scanEvents.Canceled -= HandleScanCanceled;

            _quarantine.Items.CollectionChanged -= HandleQuarantineChanged;
        }

        public void Initialize()
        {
            // Read before any handler is attached, so a state created after a scan still starts
            // with that scan's count; the next non-on-access completion overwrites it.
            ThreatsFound = _currentScanData.ThreatsFound > 0;

            _scanEvents.Started += HandleScanStarted;
            _scanEvents.Completed += HandleScanCompleted;
            _scanEvents.Canceled += HandleScanCanceled;

            _quarantine.Items.CollectionChanged += HandleQuarantineChanged;

            // Called after subscribing, so the result flag starts acquired and the attention flag
            // matches the quarantine as it is now, before any event arrives.
            Reset();
        }
        private void HandleQuarantineChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _logger.LogTrace(nameof(HandleQuarantineChanged));
            // For example, if the quarantine drops from one item to zero, Count is 0 and the
            // attention flag is acquired; adding an item back resets it.
            if (_quarantine.Items.Count > 0)
            {
                _userConsentHistorian.Reset(UserConsentIdentities.AntivirusRequiresAttention);
            }
            else
            {
                _userConsentHistorian.Acquired(UserConsentIdentities.AntivirusRequiresAttention);
            }
        }

        /// <summary>
        /// Leaves ThreatsFound untouched, so a start or cancel hides the result but keeps the last
        /// completed scan's threat flag.
        /// </summary>
        public void Reset()
        {
            _logger.LogTrace(nameof(Reset));
            _userConsentHistorian.Acquired(UserConsentIdentities.AntivirusShowOnDemandScanResult);
            if (_quarantine.Items.Count > 0)
            {
                _userConsentHistorian.Reset(UserConsentIdentities.AntivirusRequiresAttention);
            }
            else
            {
                _userConsentHistorian.Acquired(UserConsentIdentities.AntivirusRequiresAttention);
            }
        }

        private void HandleScanCanceled(object sender, ScanEventArgs e)
        {
            // On-access scans go through the same events but are not on-demand scans, so they
            // leave the state alone.
            if (e.ScanType != ScanType.OnAccess)
            {
                Reset();
            }
        }

        private void HandleScanStarted(object sender, ScanEventArgs e)
        {
            // On-access scans are skipped here for the same reason as in the cancel handler.
            if (e.ScanType != ScanType.OnAccess)
            {
                Reset();
            }
        }

        private void HandleScanCompleted(object sender, CompletedScanEventArgs e)
        {
            _logger.LogTrace(nameof(HandleScanCompleted), nameof(e.ScanType), e.ScanType);
            if (e.ScanType != ScanType.OnAccess)
            {
                // The result flag is reset even with zero threats, so a clean scan still shows its
                // result; the attention flag is left to follow the quarantine.
                _userConsentHistorian.Reset(UserConsentIdentities.AntivirusShowOnDemandScanResult);
                // The result flag is reset even when no threats were found, so a completed scan
                // still shows its result. On-access completions change neither the flag nor this
                // value.
                ThreatsFound = e.Threats.Count > 0;
            }
        }
    }
}
