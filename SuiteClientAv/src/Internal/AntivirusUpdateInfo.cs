/*
 * Tracks engine update state and update progress as change-notifying properties, set from update
 * callbacks; the single subscription taken in the constructor is the only resource held, and
 * Dispose releases it.
 */
using System;
using Calvotor.Abstractions.Update;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Common.Reactive;
using Foundation.Rpc.Client;
using Suite.Common.Av.Communication.Callbacks;

namespace Suite.Client.Av.Internal {
    internal sealed class AntivirusUpdateInfo : NotifyPropertyChanged, IAntivirusUpdateInfo {
        /// <summary>
        /// The only disposable this type owns, so it is held directly rather than in a bag.
        /// </summary>
        private readonly IDisposable _subscription;

        private EngineUpdateState _updateState;
        /// <summary>
        /// Both values stay at their defaults until the first update callback arrives.
        /// </summary>
        private Percentage _updateProgress;

        public AntivirusUpdateInfo(
            ICallbackObservable callbackObservable
        ) {
            Check.NotNull(callbackObservable, nameof(callbackObservable));

            _subscription = callbackObservable
                .GetObservable<AvUpdateCallback>()
                .Subscribe(HandleUpdateCallback);
        }

        public EngineUpdateState UpdateState {
            get => _updateState;
            private set => SetProperty(ref _updateState, value);
        }

        public Percentage UpdateProgress {
            get => _updateProgress;
            private set => SetProperty(ref _updateProgress, value);
        }

        public void Dispose() {
            _subscription.Dispose();
        }

        /// <summary>
        /// Each callback overwrites state and progress together, with each value going through its
        /// SetProperty setter.
        /// </summary>
        private void HandleUpdateCallback(AvUpdateCallback e) {
            UpdateState = e.UpdateState;
            UpdateProgress = e.Progress;
        }
    }
}
