/*
 * Keeps a cached list of dependent users and a fusion flag for the signed-in account, and
 * refreshes them through a service query whenever the auth state changes or communication is
 * invalidated. Both triggers put the refresh on a private task queue, so the refresh does not run
 * on the thread that raised the trigger. A refresh first checks an entitlement on the access
 * token; without it, the cache is reset to an empty list and false. DependentUsersChanged fires
 * only when the stored collection reference or the flag actually changes. Initialize must be
 * called to hook up the triggers, and either dispose path unhooks them and releases the queue.
 */
#pragma warning disable IDE0071 // Remove unnecessary string interpolation
#pragma warning disable IDE0075 // Use the over-loaded method that does not require string interpolation

using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.AuraPlatform.Auth;
using DependentUser = Suite.Common.Account.DependentUser;
using Foundation.Common;
using Foundation.Common.Threading;
using Foundation.Composition;
using Foundation.Rpc.Client;
using Suite.Client.Communication;
using Suite.Common.Account;
using Suite.Common.Communication.Queries;

namespace Suite.Client.Account
{
    [Export(typeof(IDependentUsersService))]
    [Export(typeof(IContainerScopeService))]
    internal sealed class DependentUsersService : IDependentUsersService, IContainerScopeService, IDisposable, IAsyncDisposable
    {
        private readonly IAuthStateService _authStateService;
        private readonly IServiceManagement _serviceManagement;
        private readonly ICommunicationInvalidatedActions _communicationInvalidatedActions;
        private readonly ITaskQueue _taskQueue;
        private readonly ITaskQueueOwnershipToken _taskQueueOwner;
        private readonly DisposableBag _disposableBag = new DisposableBag(1);

        /// <summary>
        /// Backing delegate for the custom event accessors below; it is raised only from
        /// UpdateUsersList.
        /// </summary>
        private EventHandler<ValueEventArgs<(IReadOnlyCollection<DependentUser> DependentUsers, bool IsFusion)>> _dependentUsersChangedEvent;

        private IReadOnlyCollection<DependentUser> _dependentUsers;
        private bool _isFusion;

        [ImportingConstructor]
        public DependentUsersService(IAuthStateService authStateService, IServiceManagement serviceManagement,
            ICommunicationInvalidatedActions communicationInvalidatedActions)
        {
            _authStateService = Check.NotNull(authStateService, nameof(authStateService));
            _serviceManagement = Check.NotNull(serviceManagement, nameof(serviceManagement));
            _communicationInvalidatedActions = Check.NotNull(communicationInvalidatedActions, nameof(communicationInvalidatedActions));
            // Starts as an empty collection, not null, so readers see no users before the first
            // refresh completes.
            _dependentUsers = Array.Empty<DependentUser>();

            // The queue's lifetime is tied to the ownership token returned here, which is what
            // both dispose paths release.
            _taskQueue = TaskQueueFactory.CreateWithLogging("DependentUsersServiceTaskQueue", out _taskQueueOwner);
        }

        public void Initialize()
        {
            _authStateService.AuthStateChanged += OnAuthStateChanged;
            // The registration handle goes into the bag so that DisposeCore removes the
            // invalidation callback.
            _disposableBag.Add(_communicationInvalidatedActions.RegisterRootAction(OnCommunicationInvalidated));
        }

        public event EventHandler<ValueEventArgs<(IReadOnlyCollection<DependentUser> DependentUsers, bool IsFusion)>> DependentUsersChanged
        {
            add => _dependentUsersChangedEvent += value;
            remove => _dependentUsersChangedEvent -= value;
        }

        public IReadOnlyCollection<DependentUser> DependentUsers
        {
            get => _dependentUsers;
            private set => _dependentUsers = value;
        }

        public bool IsFusion
        {
            get => _isFusion;
            private set => _isFusion = value;
        }

        public async Task<DependentUserProfile> GetDependentUserProfile(string dependentUserId)
        {
            // The token is read from the current auth state when the method is called. If
            // communication fails, the caller gets DependentUserProfile.Empty instead of an
            // exception.
            var query = new DependentUserProfileQuery(_authStateService.AuthState.AccessToken, dependentUserId);

            try
            {
                var response = await _serviceManagement.RequestAsync(query).ConfigureAwait(false);
                return response.Profile;
            }
            catch (ServiceCommunicationException)
            {
            }

            return DependentUserProfile.Empty;
        }

        private void OnAuthStateChanged(object sender, ValueEventArgs<AuthStateChangedData> e)
        {
            // Uses the auth state carried by this event, not whatever state is current when the
            // queued work runs.
            _taskQueue.WithOperationName("RefreshDependentUsers").Enqueue(() => RefreshDependentUsers(e.Value.AuthState));
        }

        private Task OnCommunicationInvalidated()
        {
            // The enqueue task is returned so the invalidation action can await the refresh. The
            // auth state is read when the queued work runs.
            return _taskQueue.WithOperationName("RefreshDependentUsersOnCommunicationInvalidated")
                .Enqueue(() => RefreshDependentUsers(_authStateService.AuthState));
        }

        private async Task RefreshDependentUsers(AuthState authState)
        {
            // Accounts without this entitlement are not queried; their cache is cleared instead.
            if (!authState.AccessToken.IsEntitlementEnabled("Click2Call"))
            {
                // Array.Empty returns the same instance each time. After the first reset, later
                // unentitled refreshes therefore match by reference and raise no event.
                UpdateUsersList(Array.Empty<DependentUser>(), false);
                return;
            }

            var query = new DependentUsersQuery(authState.AccessToken, authState.Subscription.Name);

            try
            {
                var response = await _serviceManagement.RequestAsync(query).ConfigureAwait(false);
                UpdateUsersList(response.Users, response.IsFusion);
            }
            catch (ServiceCommunicationException)
            {
            }
        }

        private void UpdateUsersList(IReadOnlyCollection<DependentUser> dependentUsers, bool isFusion)
        {
            // The comparison is by reference, not by content. A new response collection with the
            // same users still counts as a change. Example: cached empty array with false, then a
            // response of a new list with false, gives unequal references, so the event fires.
            if (!ReferenceEquals(DependentUsers, dependentUsers) || IsFusion != isFusion)
            {
                DependentUsers = dependentUsers;
                IsFusion = isFusion;
                _dependentUsersChangedEvent?.Invoke(this, new ValueEventArgs<(IReadOnlyCollection<DependentUser> DependentUsers, bool IsFusion)>((DependentUsers, IsFusion)));
            }
        }

        public void Dispose()
        {
            DisposeCore();
            // The queue is released after the handlers are unhooked, so no new refresh is enqueued
            // during teardown.
            _taskQueueOwner.Dispose();
        }

        private void DisposeCore()
        {
            _disposableBag.Dispose();

            _authStateService.AuthStateChanged -= OnAuthStateChanged;
        }

        public async ValueTask DisposeAsync()
        {
            DisposeCore();
            // Same order as Dispose, but waits for the queue owner to finish disposing
            // asynchronously.
            await _taskQueueOwner.DisposeAsync().ConfigureAwait(false);
        }
    }
}
