namespace Suite.Client.Account
{
    using System;
    using System.Globalization;
    using System.Threading.Tasks;
    using Foundation.Annotations;
    using Foundation.Common;
    using Foundation.Composition;
    using Foundation.Rpc;
    using Foundation.Rpc.Client;
    using NLog;
    using Suite.Common.Account;
    using Suite.Common.Communication.Queries;

    /// <summary>
    /// Total cleaner service implementation.
    /// </summary>
    public class TotalCleanerService : ITotalCleanerService
    {
        private static readonly ILogger Logger = LogManager
            .GetCurrentClassLogger();

        private readonly IServiceManagement ServiceManagement;
        private bool isActivated;
        private string activationKey;
        private TotalCleanerState totalCleanerState;

        /// <summary>
        /// Initializes a new instance of the <see cref="TotalCleanerService"/> class.
        /// </summary>
        /// <param name="serviceManagement">The service management.</param>
        public TotalCleanerService(IServiceManagement serviceManagement)
        {
            // Starts as an empty string rather than null so callers can read the key before any
            // status or enroll call has completed.
            this.ActivationKey = string.Empty;
            this.ServiceManagement = Check
                .NotNull(serviceManagement, nameof(serviceManagement));
        }

        /// <summary>
        /// Gets a value indicating whether the user is activated for use with Total Cleaner.
        /// </summary>
        public bool IsActivated
        {
            get { return this.isActivated; }
            private set { this.isActivated = value; }
        }

        /// <summary>
        /// Gets the activation key for the user if the user is activated for use with Total Cleaner.
        /// </summary>
        public string ActivationKey
        {
            get { return this.activationKey; }
            private set { this.activationKey = value; }
        }

        /// <summary>
        /// Gets or sets the current TotalCleaner state.
        /// </summary>
        public TotalCleanerState TotalCleanerState
        {
            get { return this.totalCleanerState; }
            set { this.totalCleanerState = value; }
        }

        /// <summary>
        /// Enrolls the user in Total Cleaner and returns the result.
        /// </summary>
        /// <returns>The TotalCleanerStatus result of attempting to enroll the user in Total Cleaner.</returns>
        public async Task<TotalCleanerStatus> TotalCleanerEnroll()
        {
            try
            {
                // The query flag is the only difference between the two calls: false here for
                // enrolling, true in TotalCleanerStatus for a plain status check.
                var response = await this.ServiceManagement
                    .RequestAsync<TotalCleanerStatusResponse>(new TotalCleanerStatusQuery(false))
                    .ConfigureAwait(false);

                // Enrolling only ever turns activation on; a response that is not activated leaves
                // any earlier IsActivated and ActivationKey in place, while the status is still
                // returned to the caller.
                if (response.Status.IsActivated)
                {
                    this.IsActivated = response.Status.IsActivated;
                    this.ActivationKey = response.Status.ActivationKey;
                }

                return response.Status;
            }
            catch (ServiceCommunicationException e)
            {
                // Only ServiceCommunicationException is caught and rewrapped as
                // AuthorizationException, with the original kept as the inner exception; any other
                // exception reaches the caller unchanged.
                Logger.Trace(
                    e, CultureInfo.InvariantCulture, "TotalCleaner enroll has failed.");
                throw new AuthorizationException("Implement on TotalCleanerService", e);
            }
        }

        /// <summary>
        /// Gets the status of Total Cleaner. See TotalCleanerStatus class for definition.
        /// </summary>
        public async Task<TotalCleanerStatus> TotalCleanerStatus()
        {
            try
            {
                var response = await this.ServiceManagement
                    .RequestAsync<TotalCleanerStatusResponse>(new TotalCleanerStatusQuery(true))
                    .ConfigureAwait(false);

                // Unlike enroll, a status check always overwrites both values, so a not-activated
                // response clears activation and takes whatever key the response carries.
                this.IsActivated = response.Status.IsActivated;
                this.ActivationKey = response.Status.ActivationKey;

                return response.Status;
            }
            catch (ServiceCommunicationException e)
            {
                Logger.Trace(
                    e, CultureInfo.InvariantCulture, "TotalCleaner status has failed.");
                throw new AuthorizationException("Implement on TotalCleanerService", e);
            }
        }
    }

    /// <summary>
    /// User info implementation.
    /// </summary>
    public sealed class UserInfo : NotifyPropertyChanged, IUserInfo, IInitializable, IDisposable
    {
        private readonly IAuthControlService AuthControlService;
        private readonly IProfileInfoService ProfileInfoService;

        private ProfileInfo profileInfo;
        private SubscriptionInfo subscription;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserInfo"/> class.
        /// </summary>
        /// <param name="profileInfoService">The profile info service.</param>
        /// <param name="authControlService">The auth control service.</param>
        /// <exception cref="System.ArgumentNullException">profileInfoService
        /// or
        /// authControlService.</exception>
        public UserInfo(IProfileInfoService profileInfoService, IAuthControlService authControlService)
        {
            Check.NotNull(authControlService, nameof(authControlService));
            Check.NotNull(profileInfoService, nameof(profileInfoService));

            this.ProfileInfoService = profileInfoService;
            this.AuthControlService = authControlService;
            // Both values are snapshotted at construction so the properties have data before
            // Initialize subscribes to change events; changes raised before Initialize is called
            // are not seen.
            this.subscription = authControlService.AuthState.Subscription;

            this.profileInfo = this.ProfileInfoService.ProfileInfo;
        }

        /// <summary>
        /// Gets the email for the user account.
        /// </summary>
        /// <value>
        /// The email.
        /// </value>
        public string Email => this.subscription.Email;

        /// <summary>
        /// Gets the user's name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string UserName => this.GetUserDisplayName();

        /// <summary>
        /// Gets the name of the plan the user has access to.
        /// </summary>
        /// <value>
        /// The name of the plan.
        /// </value>
        public string PlanName =>
            !string.IsNullOrEmpty(this.subscription.PlanName)
            ? this.subscription.PlanName
            : "n/a";

        /// <summary>
        /// Gets the date the subscription started for the session.
        /// </summary>
        /// <value>
        /// The session start date.
        /// </value>
        public DateTimeOffset MemberSince =>
            this.subscription.SubscriptionTermStart ?? this.profileInfo.CreatedAt;

        /// <summary>
        /// Gets a value indicating whether to show the member since date on account settings.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show member since]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowMemberSince =>
            this.subscription.SubscriptionTermStart != null ||
            this.profileInfo != ProfileInfo.Empty;

        /// <inheritdoc />
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            // Each subscription here must be matched by the removal in Dispose, or the services
            // keep this instance reachable and keep calling its handlers.
            this.AuthControlService.AuthStateChanged += this.HandleAuthStateChanged;
            this.ProfileInfoService.ProfileInfoChanged += this.HandleProfileInfoChanged;
        }

        /// <inheritdoc />
        /// <summary>
        /// Performs application-defined tasks associated with freeing,
        /// releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            this.AuthControlService.AuthStateChanged -= this.HandleAuthStateChanged;
            this.ProfileInfoService.ProfileInfoChanged -= this.HandleProfileInfoChanged;
        }

        private string GetUserDisplayName()
        {
            // Trim removes the joining space when one part is empty, so "Ann" with an empty last
            // name gives "Ann", and two empty names give an empty string.
            var name = (this.profileInfo.FirstName + " " + this.profileInfo.LastName).Trim();

            // Falls back to the subscription email when the profile has no usable name.
            if (string.IsNullOrEmpty(name))
            {
                name = this.subscription.Email;
            }

            return name;
        }

        private void HandleSubscriptionUpdated(SubscriptionInfo subscriptionInfo)
        {
            this.subscription = subscriptionInfo;
            // Every property read from the subscription is raised, including UserName, because the
            // display name falls back to the email.
            this.RaisePropertyChanged(nameof(this.Email));
            this.RaisePropertyChanged(nameof(this.ShowMemberSince));
            this.RaisePropertyChanged(nameof(this.PlanName));
            this.RaisePropertyChanged(nameof(this.MemberSince));
            this.RaisePropertyChanged(nameof(this.UserName));
        }

        private void HandleProfileInfoUpdated(ProfileInfo updatedProfile)
        {
            this.profileInfo = updatedProfile;
            // Email and PlanName read only the subscription, so a profile change raises just the
            // properties that read profileInfo.
            this.RaisePropertyChanged(nameof(this.MemberSince));
            this.RaisePropertyChanged(nameof(this.UserName));
            this.RaisePropertyChanged(nameof(this.ShowMemberSince));
        }

        private void HandleAuthStateChanged(object sender, ValueEventArgs<AuthStateChangedData> e)
        {
            // Only the subscription part of the new auth state is used; the rest of the event data
            // is ignored.
            this.HandleSubscriptionUpdated(e.Value.AuthState.Subscription);
        }

        private void HandleProfileInfoChanged(object sender, ValueEventArgs<ProfileInfo> e)
        {
            this.HandleProfileInfoUpdated(e.Value);
        }
    }
}
