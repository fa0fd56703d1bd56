/*
 * Runs the identity activation view's commands. Submit checks that both names are filled in, reads
 * the login from the elite status service, and enrolls the identity with the names and that login.
 * If the identity comes back activated, it hands the view model to the workflow acceptor. Back
 * hands the view model over directly, with no checks. Validation and enrollment failures show as
 * error toasts with the activation-error tracking key, and any exception in Submit is logged and
 * reported as a generic error.
 */
#pragma warning disable 1591

using System;
using System.Threading.Tasks;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using NLog;
using Suite.Client.Localization.Properties.Aura;
using Suite.Client.Presentation.ViewModels.Toasts;
using Suite.Client.Presentation.Workflows;
using Suite.Common.Account;

namespace Suite.Client.Presentation.ViewModels
{
    public partial class IdentityActivationViewModel
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private async Task SubmitCommandExecute()
        {
            try
            {
                // CanSubmit shows its own toast, so a failed check only needs to end the command
                // here.
                if (!CanSubmit()) return;

                var eliteInfo = await _eliteStatusService.GetEliteStatus().ConfigureAwait(false);
                // Enrollment needs the login, so the elite status call has to complete first.
                var identityStatus = await _identityService.IdentityEnroll(FirstName, LastName, eliteInfo.Login).ConfigureAwait(false);
                if (!identityStatus.IsActivated)
                {
                    _messageToastService.ShowError(Resources.UCIdentity_Error_Enrollment_Failed, TrackingKeys.IdentityActivationError);
                    return;
                }

                await _workflowDataAcceptor.SubmitAsync(WorkflowData.From(this)).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _messageToastService.ShowError(Resources.UCIdentity_Error_Generic, TrackingKeys.IdentityActivationError);
                Logger.Error(ex);
            }
        }

        private bool CanSubmit()
        {
            // Whitespace-only names count as empty. The first name is checked first, so each
            // attempt shows at most one toast.
            if (string.IsNullOrWhiteSpace(FirstName))
            {
                _messageToastService.ShowError(Resources.UCIdentity_Error_First_Name, TrackingKeys.IdentityActivationError);
                return false;
            }

            if (string.IsNullOrWhiteSpace(LastName))
            {
                _messageToastService.ShowError(Resources.UCIdentity_Error_Last_Name, TrackingKeys.IdentityActivationError);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Submits the same workflow data as a successful Submit, without validating the names or
        /// calling any service.
        /// </summary>
        private async void BackCommandExecute() => await _workflowDataAcceptor.SubmitAsync(WorkflowData.From(this)).ConfigureAwait(false);
    }
}

#pragma warning restore 1591
