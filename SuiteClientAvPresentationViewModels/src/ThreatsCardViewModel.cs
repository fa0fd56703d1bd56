/*
 * Backs a threats card: it exposes a status message, the count of quarantined items, and commands
 * to open the threats workflow or show a protection tip. Both displayed values are computed live
 * from the quarantine and the on-access scan manager, and the subscriptions pair each value with
 * the sources it depends on.
 */
using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using Suite.Client.Av.Presentation.Properties;
using Suite.Client.Presentation.ViewModels.Dialogs;
using Suite.Client.Presentation.Workflows;

namespace Suite.Client.Av.Presentation.ViewModels
{
    internal sealed class ThreatsCardViewModel : ViewModel, IThreatsCardViewModel
    {
        private readonly Av.IOnAccessScanManager _onAccessScanManager;
        private readonly Av.IQuarantine           _quarantine;
        private readonly IPresentationCommand     _threatsCommand;
        private readonly IPresentationCommand     _threatsInfo;

        public ThreatsCardViewModel(
            [NotNull] Av.IQuarantine quarantine,
            [NotNull] IWorkflowDataAcceptor workflowDataAcceptor,
            [NotNull] IMessageDialogService messageDialogService,
            [NotNull] Av.IOnAccessScanManager onAccessScanManager)
        {
            Check.NotNull(quarantine, nameof(quarantine));
            Check.NotNull(onAccessScanManager, nameof(onAccessScanManager));

            _quarantine             = quarantine;
            _onAccessScanManager    = onAccessScanManager;
            // The lambda runs only when the command executes; it submits workflow data built from
            // this view model itself.
            _threatsCommand         = new AsyncCommand(() => workflowDataAcceptor.SubmitAsync(WorkflowData.From(this)));
            // Opens the protection-status dialog with the tip text and one custom button, taking
            // every label from resources.
            _threatsInfo            = new DelegateCommand(() => messageDialogService.ShowDialog(Resources.ProtectionStatus, Resources.ProtectionTipText, Location.ProtectionStatus, new CustomDialogButtonParameters(Resources.ProtectionTipButton, Location.ProtectionTipButton)));
        }

        public string StatusMessage => GetStatusMessage();

        public IPresentationCommand OpenCommand => _threatsCommand;

        public IPresentationCommand InfoCommand => _threatsInfo;

        /// <summary>
        /// Nothing is cached: each read returns the current number of quarantine items.
        /// </summary>
        public int QuarantinedCount => _quarantine.Items.Count;

        /// <summary>
        /// Checks run in priority order, so any quarantined item wins; for example, 3 items with
        /// scanning disabled yields the threats message formatted with 3, not the disabled message.
        /// </summary>
        private string GetStatusMessage()
        {
            if (QuarantinedCount > 0)
            {
                return string.Format(LocalizableResources.NeedToResolveThreats_Message, QuarantinedCount);
            }

            if (_onAccessScanManager.ScanState == global::Calvotor.Abstractions.OnAccessScan.AvOnAccessScanState.Disabled)
            {
                return LocalizableResources.RealTimeProtectionIsDisabled_Message;
            }

            return LocalizableResources.YouArePrtotected_Message;
        }

        protected override IEnumerable<IDisposable> ProvideSubscriptions()
        {
            // StatusMessage depends on both the item count and the scan state, so it appears in
            // two pairings, while QuarantinedCount depends only on the count.
            yield return Bind(() => _quarantine.Items.Count, () => QuarantinedCount);
            yield return Bind(() => _quarantine.Items.Count, () => StatusMessage);
            yield return Bind(() => _onAccessScanManager.ScanState, () => StatusMessage);
        }
    }
}
