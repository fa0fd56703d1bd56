/*
 * Mirrors the antivirus engine state and on-demand scan state as change-notifying properties, set
 * from status callbacks received through the callback observable; the subscription is kept in a
 * bag that Dispose releases.
 */
using System;
using Foundation.Common.Reactive;
using Calvotor.Abstractions.Engine;
using Calvotor.Abstractions.OnDemandScan;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Rpc.Client;
using Suite.Common.Av.Communication.Callbacks;

namespace Suite.Client.Av.Internal {
    internal sealed class AntivirusStatusInfo : NotifyPropertyChanged, IAntivirusStatusInfo, IDisposable {
        private readonly DisposableBag _bag = new DisposableBag(1);
        /// <summary>
        /// Both fields keep their default values until the first status callback arrives.
        /// </summary>
        private EngineState _engineState;
        private AvOnDemandScanState _scanState;

        public AntivirusStatusInfo(ICallbackObservable callbackObservable) {
            Check.NotNull(callbackObservable, nameof(callbackObservable));
            _bag.Add(callbackObservable.GetObservable<AvStatusCallback>().Subscribe(HandleStateChanged));
        }

        public EngineState EngineState {
            get => _engineState;
            private set => SetProperty(ref _engineState, value);
        }

        public AvOnDemandScanState ScanState {
            get => _scanState;
            private set => SetProperty(ref _scanState, value);
        }

        public void Dispose() {
            _bag.Dispose();
        }

        /// <summary>
        /// Each status callback overwrites both properties through their SetProperty setters, even
        /// when only one of them differs.
        /// </summary>
        private void HandleStateChanged(AvStatusCallback callback) {
            EngineState = callback.EngineState;
            ScanState = callback.ScanState;
        }
    }
}
