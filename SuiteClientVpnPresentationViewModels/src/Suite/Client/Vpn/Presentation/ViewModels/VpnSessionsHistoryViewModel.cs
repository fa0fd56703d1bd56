/*
 * Builds the list of VPN sessions for display, newest first, with the running session merged in.
 * The constructor projects an internal ObservableList through Select with create and dispose
 * callbacks. Each Reset of that list therefore builds new item view models and cleans up the old
 * ones. OnInitialize subscribes to the completed-sessions collection and OnCleanup unsubscribes,
 * and every change there triggers a full rebuild. Changes to the active session come through Bind
 * and try a cheaper in-place update first. One lock guards the rebuild and the reference to the
 * active item.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Foundation.Annotations;
using Foundation.Common.Collections;
using Foundation.Sdk.Presentation.ViewModels;
using Suite.Client.Vpn.Statistics;
using Suite.Common;
using Suite.Common.Vpn.Statistics;

namespace Suite.Client.Vpn.Presentation.ViewModels
{
    internal sealed class VpnSessionsHistoryViewModel : ViewModel, IVpnSessionsHistoryViewModel
    {
        private readonly IActiveSessionInfoProvider mActiveSessionInfoProvider;
        private readonly ObservableList<VpnSessionInfo> mObservableSessions;
        private readonly object mLock;
        private readonly ICompletedSessionsInfoProvider mVpnSessionInfoProvider;

        /// <summary>
        /// The item whose EndTime was null when it was created; the list refreshes it in place
        /// instead of rebuilding.
        /// </summary>
        private VpnSessionInfoItemViewModel mActiveViewModel;

        public VpnSessionsHistoryViewModel(ICompletedSessionsInfoProvider
                historyProvider,
            IActiveSessionInfoProvider activeSessionInfoProvider,
            IVpnTrafficViewModel trafficViewModel)
        {
            Check.NotNull(historyProvider, nameof(historyProvider));
            Check.NotNull(activeSessionInfoProvider, nameof(activeSessionInfoProvider));
            Check.NotNull(trafficViewModel, nameof(trafficViewModel));

            mLock = new object();
            mObservableSessions = new ObservableList<VpnSessionInfo>();

            mVpnSessionInfoProvider = historyProvider;
            mActiveSessionInfoProvider = activeSessionInfoProvider;
            Sessions = mObservableSessions.Select(CreateSessionItem, DisposeSessionItem);
            TrafficViewModel = trafficViewModel;
        }

        [Child]
        public IObservableReadOnlyCollection<IVpnSessionInfoItemViewModel> Sessions { get; }

        [Child]
        public IVpnTrafficViewModel TrafficViewModel { get; }

        protected override IEnumerable<IDisposable> ProvideSubscriptions()
        {
            yield return Bind(() => mActiveSessionInfoProvider.SessionInfo,
                () => UpdateSessions(true));
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            mVpnSessionInfoProvider.Sessions.CollectionChanged +=
                CompletedSessionsProviderCollectionChanged;
            // Fills the list once after subscribing, so sessions that already exist appear without
            // waiting for a change event.
            UpdateSessions();
        }

        protected override void OnCleanup()
        {
            mVpnSessionInfoProvider.Sessions.CollectionChanged -=
                CompletedSessionsProviderCollectionChanged;

            base.OnCleanup();
        }

        private void CompletedSessionsProviderCollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {
            UpdateSessions();
        }

        /// <summary>
        /// With updateActive set and an active item already tracked, only that item is refreshed.
        /// Otherwise the whole list is rebuilt, for example when a session has just started and no
        /// item exists yet, or when SessionInfo has turned null.
        /// </summary>
        private void UpdateSessions(bool updateActive = false)
        {
            lock (mLock)
            {
                if (updateActive && mActiveViewModel != null
                                 && mActiveSessionInfoProvider.SessionInfo != null)
                    mActiveViewModel.Update(mActiveSessionInfoProvider.SessionInfo);
                else
                {
                    // Copies the completed sessions and appends the active one, then reverses.
                    // Completed [A, B] with active C gives [A, B, C], then [C, B, A], so the
                    // running session shows first.
                    var sessions = new List<VpnSessionInfo>(mVpnSessionInfoProvider.Sessions);
                    if (mActiveSessionInfoProvider.SessionInfo != null)
                        sessions.Add(mActiveSessionInfoProvider.SessionInfo);
                    sessions.Reverse();
                    // Reset runs CreateSessionItem and DisposeSessionItem while this thread still
                    // holds mLock. Their nested lock calls succeed because Monitor locks are
                    // reentrant.
                    mObservableSessions.Reset(sessions);
                }
            }
        }

        private IVpnSessionInfoItemViewModel CreateSessionItem(VpnSessionInfo source)
        {
            var viewModel = new VpnSessionInfoItemViewModel(source);
            // The open session is found by its missing EndTime; if several have none, the last one
            // created wins.
            if (viewModel.EndTime == null)
                lock (mLock)
                    mActiveViewModel = viewModel;
            return viewModel;
        }

        private void DisposeSessionItem(IVpnSessionInfoItemViewModel item)
        {
            // Drops the reference to the active item when that item is removed, so a later
            // in-place update cannot reach a cleaned-up item.
            lock (mLock) if (item == mActiveViewModel) mActiveViewModel = null;
            item.Cleanup();
        }
    }
}
