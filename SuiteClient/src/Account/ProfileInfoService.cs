/*
 * Keeps a cached account profile in step with authentication and with communication resets.
 * Initialize subscribes to auth state changes and registers a root action for communication
 * invalidation, and each of these only enqueues an UpdateProfileInfo call on a task queue created
 * per instance. That call requests the profile from the service and stores it through the
 * ProfileInfo setter, which raises ProfileInfoChanged when the value differs. Dispose or
 * DisposeAsync removes both registrations and then disposes the queue's ownership token.
 */
namespace Suite.Client.Account
{
    using System;
    using System.Threading.Tasks;
    using Common;
    using Common.Account;
    using Common.Communication.Queries;
    using Communication;
    using Foundation.Annotations;
    using Foundation.Auth;
    using Foundation.Common;
    using Foundation.Common.Threading;
    using Foundation.Composition;
    using Foundation.Rpc;
    using Foundation.Rpc.Client;

    internal sealed class ProfileInfoService : IProfileInfoService, IInitializable, IDisposable, IAsyncDisposable
    {
        private readonly IAuthStateService authStateService;
        private readonly IServiceManagement serviceManagement;
        private readonly ICommunicationInvalidatedActions communicationInvalidatedActions;
        private readonly ITaskQueue authTaskQueue;
        /// <summary>
        /// Ownership token returned together with the queue; disposing it in Dispose or
        /// DisposeAsync is how this instance releases the queue.
        /// </summary>
        private readonly ITaskQueueOwnershipToken eventHandlersQueueAutoDisposableToken;
        private readonly DisposableBag disposableBag;

        private Common.Account.ProfileInfo profileInfo;
        private EventHandler<ValueEventArgs<Common.Account.ProfileInfo>> profileInfoChanged;

        public ProfileInfoService(
            [NotNull] IAuthStateService authStateService,
            [NotNull] IServiceManagement serviceManagement,
            [NotNull] ICommunicationInvalidatedActions communicationInvalidatedActions)
        {
            this.disposableBag = new DisposableBag(1);
            this.authStateService = Check.NotNull(authStateService, nameof(authStateService));
            this.serviceManagement = Check.NotNull(serviceManagement, nameof(serviceManagement));
            this.communicationInvalidatedActions = Check.NotNull(communicationInvalidatedActions, nameof(communicationInvalidatedActions));

            // Starts as Empty so readers get a value before the first response, and it stays Empty
            // until Initialize has been called and a request has succeeded.
            this.profileInfo = Common.Account.ProfileInfo.Empty;
            this.authTaskQueue = TaskQueueFactory.CreateWithLogging("Suite.ProfileInfoService.Nexus", out this.eventHandlersQueueAutoDisposableToken);
        }

        public event EventHandler<ValueEventArgs<Common.Account.ProfileInfo>> ProfileInfoChanged
        {
            add { this.profileInfoChanged += value; }
            remove { this.profileInfoChanged -= value; }
        }

        public Common.Account.ProfileInfo ProfileInfo
        {
            get
            {
                return this.profileInfo;
            }

            private set
            {
                // The check uses ProfileInfo's != operator, so an identical response stores
                // nothing and raises no ProfileInfoChanged.
                if (this.profileInfo != value)
                {
                    this.profileInfo = value;
                    // Raised from inside the queued update after an await with
                    // ConfigureAwait(false), so handlers should not expect the thread that caused
                    // the auth change.
                    this.profileInfoChanged?.Invoke(this, new ValueEventArgs<Common.Account.ProfileInfo>(value));
                }
            }
        }

        public void Initialize()
        {
            this.authStateService.AuthStateChanged += this.OnAuthStateChanged;

            this.disposableBag.Add(this.communicationInvalidatedActions.RegisterRootAction(this.RootCommunicationInvalidatedAction));
        }

        private void OnAuthStateChanged(object sender, ValueEventArgs<AuthStateChangedData> e)
        {
            // Uses the token carried by this event's arguments, while the invalidation path reads
            // the current auth state only when its queued work runs.
            this.authTaskQueue.WithOperationName("UpdateProfileInfoOnAuthStateChanged").Enqueue(() => this.UpdateProfileInfo(e.Value.AuthState.AccessToken));
        }

        private async Task UpdateProfileInfo(IAuthToken accessToken)
        {
            var query = new ProfileInfoQuery(accessToken);

            try
            {
                var result = await this.serviceManagement.RequestAsync<ProfileInfoResponse>(query).ConfigureAwait(false);
                this.ProfileInfo = result.ProfileInfo;
            }
            catch (ServiceCommunicationException)
            {
                // NOOP
            }
        }

        public async ValueTask DisposeAsync()
        {
            // Registrations are removed before the token is disposed, so no new auth events reach
            // this instance while the queue is being released.
            this.Cleanup();
            await this.eventHandlersQueueAutoDisposableToken.DisposeAsync().ConfigureAwait(false);
        }

        public void Dispose()
        {
            this.Cleanup();
            this.eventHandlersQueueAutoDisposableToken.Dispose();
        }

        private void Cleanup()
        {
            this.disposableBag.Dispose();
            this.authStateService.AuthStateChanged -= this.OnAuthStateChanged;
        }

        /// <summary>
        /// Returns the task that Enqueue hands back rather than running the update directly, so
        /// this refresh goes through the same queue as the auth-change refresh.
        /// </summary>
        private Task RootCommunicationInvalidatedAction()
        {
            return this.authTaskQueue.WithOperationName("UpdateProfileInfoOnCommunicationInvalidated").Enqueue(() => this.UpdateProfileInfo(this.authStateService.AuthState.AccessToken));
        }
    }
}
