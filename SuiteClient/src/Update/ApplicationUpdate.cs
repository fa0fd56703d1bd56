/*
 * Client-side model of the application update. State, Details and Progress are change-notifying
 * properties, and Install sends an InstallApplicationUpdateCommand through the service management.
 * OnApplicationUpdateCallback copies all three values from an ApplicationUpdateCallback. Until
 * such a callback arrives, State is Unknown, Details carries version -1.-1.-1 and Progress is
 * null.
 */
using Suite.Common.Communication.Commands;
using Suite.Common.Communication.Callbacks;
using Foundation.Common;
using Foundation.Annotations;
using Foundation.Rpc.Client;
using Foundation.Update;

namespace Suite.Client.Update
{
    internal sealed class ApplicationUpdate : NotifyPropertyChanged, IApplicationUpdate
    {
        private readonly IServiceManagement _serviceManagement;

        private readonly DisposableBag _disposables = new DisposableBag ();
        private UpdateState _state = UpdateState.Unknown;
        /// <summary>
        /// Details start from version -1.-1.-1 until a callback replaces them.
        /// </summary>
        private UpdateDetails _details = UpdateDetails.Create (new SemanticVersion (-1, -1, -1));
        private Percentage? _progress;

        public UpdateState State
        {
            get { return _state; }
            private set { SetProperty (ref _state, value); }
        }

        public UpdateDetails Details
        {
            get { return _details; }
            private set { SetProperty (ref _details, value); }
        }

        public Percentage? Progress
        {
            get { return _progress; }
            private set { SetProperty (ref _progress, value); }
        }

        #region Methods

        public void Dispose ()
        {
            // Releases every disposable held in the bag.
            _disposables.Dispose ();
        }

        public void Install ()
        {
            _serviceManagement.Execute (new InstallApplicationUpdateCommand ());
        }

        #endregion

        #region Event handling

        private void OnApplicationUpdateCallback (ApplicationUpdateCallback e)
        {
            // Each of the three assignments goes through its own SetProperty call, so any change
            // notifications come one per property, in this order.
            State = e.State;
            Details = e.Details;
            Progress = e.Progress;
        }

        #endregion
    }
}
