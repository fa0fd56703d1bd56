/*
 * When initialized, registers an action with the communication-invalidated actions that acquires
 * the on-demand scan result flag again, which hides any pending scan result. The registration's
 * disposable is kept in a bag, and Dispose releases it. The ScanWorkflowState argument is checked
 * but not stored.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Suite.Client.Av.Communication;
using Suite.Client.Communication;
using Suite.Client.Consent;

namespace Suite.Client.Av.Presentation.Workflows.Scan
{
    internal sealed class ScanWorkflowStateInitializer : IContainerScopeService
    {
        private readonly IUserConsentHistorian _userConsentHistorian;
        private readonly ICommunicationInvalidatedActions _communicationInvalidatedActions;
        /// <summary>
        /// Holds the registration made in Initialize so that Dispose can release it.
        /// </summary>
        private readonly DisposableBag _disposableBag = new DisposableBag(1);

        public ScanWorkflowStateInitializer(
            IUserConsentHistorian userConsentHistorian,
            ICommunicationInvalidatedActions communicationInvalidatedActions,
            ScanWorkflowState scanWorkflowState) // having ScanWorkflowState as a ctor dep tells the container that we are using this type here to create it
        {
            Check.NotNull(userConsentHistorian, nameof(userConsentHistorian));
            Check.NotNull(communicationInvalidatedActions, nameof(communicationInvalidatedActions));
            Check.NotNull(scanWorkflowState, nameof(scanWorkflowState));

            _userConsentHistorian = userConsentHistorian;
            _communicationInvalidatedActions = communicationInvalidatedActions;
        }

        public void Initialize()
        {
            // The lambda wraps RestoreUserConsent, and the returned disposable goes into the bag.
            // Without it, Dispose would have nothing to release.
            _disposableBag.Add(_communicationInvalidatedActions.RegisterAvAction(() => RestoreUserConsent()));
        }

        public void Dispose()
        {
            _disposableBag.Dispose();
        }

        /// <summary>
        /// This is only the result-flag half of ScanWorkflowState.Reset. The attention flag and
        /// ThreatsFound stay as they are. The work is synchronous, so an already completed task is
        /// returned.
        /// </summary>
        private Task RestoreUserConsent()
        {
            _userConsentHistorian.Acquired(UserConsentIdentities.AntivirusShowOnDemandScanResult);
            return Task.CompletedTask;
        }
    }
}
