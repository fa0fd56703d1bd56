/*
 * A view model for a profile screen: it loads account details into bindable properties and offers
 * sign-out, a link to manage the account, and account deletion. On initialize it fetches the
 * status from the elite status service on a background task, reads the subscription end from the
 * auth state service, and derives the email, plan, device count, expiry text and expired flag.
 * Sign-out and deletion each open a dialog whose confirm button runs the matching async method.
 * Deletion calls the status service, then reports success and signs out, or logs the failure and
 * shows an error dialog.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using NLog;
using Suite.Client.Account;
using Suite.Client.Localization.Properties.Aura;
using Suite.Client.Presentation.ViewModels.Dialogs;
using Suite.Common.Account;

#pragma warning disable 1591

namespace Suite.Client.Presentation.ViewModels
{
    public class ProfileViewModel : ViewModel, IProfileViewModel
    {
        /// <summary>
        /// One logger shared by every instance, used by the delete and load flows to record caught
        /// exceptions.
        /// </summary>
        private static readonly ILogger s_logger = LogManager.GetCurrentClassLogger();
        private readonly IEliteStatusService m_eliteStatusService;
        private readonly IMessageDialogService m_messageDialogService;
        private readonly IAuthControlService m_authControlService;
        private readonly IAuthStateService m_authStateService;
        /// <summary>
        /// Backing fields for the bindable properties; the constructor sets the strings to empty so
        /// bindings show blank text until the load finishes.
        /// </summary>
        private bool m_isUserLoggedIn;
        private string m_email;
        private string m_plan;
        private string m_expiry;
        private string m_devices;
        private bool m_isExpired;

        public IPresentationCommand LogoutCommand { get; private set; }

        public IPresentationCommand ManageCommand { get; private set; }

        public IPresentationCommand DeleteAccountCommand { get; private set; }

        public bool IsUserLoggedIn
        {
            get { return m_isUserLoggedIn; }
            set { SetProperty(ref m_isUserLoggedIn, value, nameof(IsUserLoggedIn)); }
        }

        /// <summary>
        /// LoadProfileAsync only ever sets this to true, when the subscription term end is at or
        /// before the current time.
        /// </summary>
        public bool IsExpired
        {
            get { return m_isExpired; }
            set { SetProperty(ref m_isExpired, value, nameof(IsExpired)); }
        }

        public string Email
        {
            get { return m_email; }
            set { SetProperty(ref m_email, value, nameof(Email)); }
        }

        public string Plan
        {
            get { return m_plan; }
            set { SetProperty(ref m_plan, value, nameof(Plan)); }
        }

        public string Expiry
        {
            get { return m_expiry; }
            set { SetProperty(ref m_expiry, value, nameof(Expiry)); }
        }

        public string Devices
        {
            get { return m_devices; }
            set { SetProperty(ref m_devices, value, nameof(Devices)); }
        }

        /// <summary>
        /// Each dependency goes through Check.NotNull before it is stored, and the commands are
        /// created here so the view can bind to them as soon as the object exists.
        /// </summary>
        public ProfileViewModel(IEliteStatusService eliteStatusService, IMessageDialogService messageDialogService, IAuthControlService authControlService, IAuthStateService authStateService)
        {
            m_email = string.Empty;
            m_plan = string.Empty;
            m_expiry = string.Empty;
            m_devices = string.Empty;
            Check.NotNull(messageDialogService, nameof(messageDialogService));
            Check.NotNull(eliteStatusService, nameof(eliteStatusService));
            Check.NotNull(authControlService, nameof(authControlService));
            Check.NotNull(authStateService, nameof(authStateService));
            LogoutCommand = new DelegateCommand(OnLogout);
            ManageCommand = new DelegateCommand(OnManage);
            DeleteAccountCommand = new DelegateCommand(OnDeleteAccount);
            m_eliteStatusService = eliteStatusService;
            m_messageDialogService = messageDialogService;
            m_authControlService = authControlService;
            m_authStateService = authStateService;
        }

        private void OnLogout()
        {
            // The confirm button's Execute runs SignOutAsync, while the dismiss button carries
            // only its label and its own tracking key.
            m_messageDialogService.ShowDialog(Resources.ProfileView_SignOut_Title, Resources.ProfileView_SignOut_Message, TrackingKeys.LoginDialog, new CustomDialogButtonParameters(Resources.ProfileView_SignOut_Confirm, TrackingKeys.SuiteClientHomeProfileSignOutDialog) { Execute = SignOutAsync }, new CustomDialogButtonParameters(Resources.ProfileView_SignOut_Dismiss, TrackingKeys.SuiteClientHomeProfileSignOutDismissDialog));
        }

        private void OnManage()
        {
            // Passes the management page address straight to Process.Start, with no dialog or
            // tracking.
            Process.Start("https://billing.example/");
        }

        private void OnDeleteAccount()
        {
            // A critical dialog with an empty message whose confirm button runs
            // DeleteAccountAsync.
            m_messageDialogService.ShowCriticalDialog(Resources.ProfileView_DeleteAccount_Title, string.Empty, TrackingKeys.LoginDialog, new CustomDialogButtonParameters(Resources.ProfileView_DeleteAccount_Confirm, TrackingKeys.SuiteClientHomeProfileDeleteAccountDialog) { Execute = DeleteAccountAsync }, new CustomDialogButtonParameters(Resources.ProfileView_DeleteAccount_Dismiss, TrackingKeys.SuiteClientHomeProfileDeleteAccountDismissDialog));
        }

        private async Task DeleteAccountAsync()
        {
            try
            {
                // The steps run in order: delete, show the success dialog, then sign out. If
                // DeleteAccount throws, neither later step runs. An exception from SignOutAsync
                // also lands in the catch, after the success dialog has already been shown.
                await m_eliteStatusService.DeleteAccount().ConfigureAwait(false);
                m_messageDialogService.ShowDialog(Resources.ProfileView_DeleteAccount_Success_Title, Resources.ProfileView_DeleteAccount_Success_Message, TrackingKeys.LoginDialog, new CustomDialogButtonParameters(Resources.ProfileView_DeleteAccount_Success_Button, TrackingKeys.SuiteClientHomeProfileDeleteAccountSucceedDialog));
                await m_authControlService.SignOutAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                s_logger.Error(ex, "Failed to delete account");
                m_messageDialogService.ShowDialog(Resources.ProfileView_DeleteAccount_Error_Title, Resources.ProfileView_DeleteAccount_Error_Message, TrackingKeys.LoginDialog, new CustomDialogButtonParameters(Resources.ProfileView_DeleteAccount_Error_Button, TrackingKeys.SuiteClientHomeProfileDeleteAccountFailedDialog));
            }
        }

        /// <summary>
        /// Async void because it is started from OnInitialize without awaiting; an exception from
        /// the status call or from the AuthState chain is caught and logged here.
        /// </summary>
        private async void LoadProfileAsync()
        {
            try
            {
                // Task.Run moves the status request off the calling thread; this await has no
                // ConfigureAwait(false), so the property setters below run on the captured
                // context.
                EliteStatusInfo status = await Task.Run(GetEliteStatus);
                DateTime? subscriptionTermEnd = m_authStateService.AuthState.Subscription.SubscriptionTermEnd;
                // Turns the nullable term end into a nullable time span from now. With no term end
                // the span is null, the expired check is false and Expiry stays empty; a term end
                // one hour ago gives -3600 seconds, so the profile counts as expired.
                DateTimeOffset? item = ((subscriptionTermEnd.HasValue) ? new DateTimeOffset?(subscriptionTermEnd.GetValueOrDefault()) : ((DateTimeOffset?)null));
                DateTimeOffset utcNow = DateTimeOffset.UtcNow;
                TimeSpan? timeSpan = ((item.HasValue) ? new TimeSpan?(item.GetValueOrDefault() - utcNow) : ((TimeSpan?)null));
                // Email and Plan both key off whether the login contains "@", and Email is left empty
                // when it does not.
                Email = (status.Login.Contains("@") ? status.Login : string.Empty);
                Plan = ((status.Login.Contains("@")) ? "Season Pass" : "Sleeper");
                // A used count of 2 with a maximum of 5 gives "2 / 5"; a used count of 0 shows
                // only the maximum, "5".
                Devices = ((status.DevMaxUsed != 0) ? $"{status.DevMaxUsed} / {status.DevMax}" : $"{status.DevMax}");
                // Replaces the Plan chosen above, so an expired subscription shows "Expired"
                // whatever the login.
                if (timeSpan.HasValue ? (timeSpan.GetValueOrDefault().TotalSeconds <= 0.0) : false)
                {
                    Plan = "Expired";
                    IsExpired = true;
                }
                // Expiry is filled only for an active term, using the invariant culture: a
                // two-digit day, English month abbreviation, four-digit year and 24-hour time.
                if (subscriptionTermEnd.HasValue && !IsExpired)
                {
                    Expiry = subscriptionTermEnd.HasValue ? subscriptionTermEnd.GetValueOrDefault().ToString("dd MMM yyyy HH:mm", System.Globalization.CultureInfo.InvariantCulture) : null;
                }
            }
            catch (Exception ex)
            {
                // An exception stops the remaining assignments, so properties set before it keep
                // their new values and the rest keep their earlier ones.
                s_logger.Error(ex, "Failed to load profile");
            }
        }

        protected override void OnInitialize()
        {
            // The load is started without awaiting, so base.OnInitialize runs while the status
            // request is still pending.
            LoadProfileAsync();
            base.OnInitialize();
        }

        /// <summary>
        /// An AuthorizationException is ignored so the dialog's confirm action finishes quietly;
        /// any other exception reaches whoever invoked Execute.
        /// </summary>
        private async Task SignOutAsync()
        {
            try
            {
                await m_authControlService.SignOutAsync().ConfigureAwait(false);
            }
            catch (AuthorizationException)
            {
            }
        }

        /// <summary>
        /// Lets Task.Run in LoadProfileAsync take the status call as a
        /// Func&lt;Task&lt;EliteStatusInfo&gt;&gt;.
        /// </summary>
        private Task<EliteStatusInfo> GetEliteStatus()
        {
            return m_eliteStatusService.GetEliteStatus();
        }
    }
}
