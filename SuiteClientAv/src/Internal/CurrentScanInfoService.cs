/*
 * Turns scan callbacks that arrive as observable streams into snapshot objects and change events.
 * The constructor subscribes to two callback types. Each callback builds a new CurrentScanInfo or
 * CurrentScanThreats and stores it through a private setter, and that setter raises the matching
 * event so readers such as CurrentScanData can re-read the property. Both snapshots start as empty
 * objects, so readers get a value before the first callback. Dispose disposes the bag that holds
 * both subscriptions.
 */
namespace Suite.Client.Av.Internal {
    using Foundation.Rpc.Client;
    using Foundation.Common.Reactive;
    using Foundation.Annotations;
    using Foundation.Common;
    using Foundation.Common.Extensions;
    using NLog;
    using Suite.Common.Av.Communication;
    using Suite.Common.Av.Communication.Callbacks;
    using System;
    using System.Globalization;

    internal class CurrentScanInfoService : ICurrentScanInfoService, IDisposable {
        static CurrentScanInfoService() { }

        /// <summary>
        /// The snapshot fields are set before subscribing; if they were assigned afterwards, a
        /// callback delivered during Subscribe would be overwritten by the empty default. The bag
        /// is created with 2, matching the two subscriptions added here.
        /// </summary>
        public CurrentScanInfoService(ICallbackObservable callbackObservable) {
            Check.NotNull(callbackObservable, nameof(callbackObservable));

            this.currentScanInfo = new CurrentScanInfo();
            this.currentScanThreats = new CurrentScanThreats();
            this.disposables = new DisposableBag(2);
            this.disposables.Add(callbackObservable.GetObservable<CurrentScanInfoCallback>().Subscribe(HandleCurrentScanInfoChanged));
            this.disposables.Add(callbackObservable.GetObservable<CurrentScanThreatsCallback>().Subscribe(HandleCurrentScanThreatsChanged));
        }

        private static readonly ILogger Log = LogManager.GetCurrentClassLogger();

        private readonly DisposableBag disposables;

        private CurrentScanInfo currentScanInfo;

        private CurrentScanThreats currentScanThreats;

        /// <summary>
        /// Null while no handler is attached; it is written only through the CompareExchange loops
        /// in the event accessors.
        /// </summary>
        private EventHandler currentScanInfoChanged;

        private EventHandler currentScanThreatsChanged;


        /// <summary>
        /// Adds without a lock: it combines the handler with the delegate last read, then stores
        /// the result only if the field still holds that delegate. If another thread changed the
        /// field meanwhile, CompareExchange returns the newer delegate and the loop retries from
        /// it. Example: A reads [h1], B stores [h1,h2], A's exchange fails and returns [h1,h2], so
        /// A retries and stores [h1,h2,h3] instead of dropping h2.
        /// </summary>
        public event EventHandler CurrentScanInfoChanged {
            add
            {
                EventHandler originalValue;
                EventHandler currentValue = this.currentScanInfoChanged;
                do
                {
                    originalValue = currentValue;
                    var newValue = (EventHandler)Delegate.Combine(originalValue, value);

                    currentValue = System.Threading.Interlocked.CompareExchange(ref this.currentScanInfoChanged, newValue, originalValue);
                }
                while ((object)currentValue != originalValue);
            }
            // Uses the same retry loop with Delegate.Remove; removing a handler that is not
            // attached yields the same delegate, so the exchange succeeds and nothing changes.
            remove
            {
                EventHandler originalValue;
                EventHandler currentValue = this.currentScanInfoChanged;
                do
                {
                    originalValue = currentValue;
                    var newValue = (EventHandler)Delegate.Remove(originalValue, value);

                    currentValue = System.Threading.Interlocked.CompareExchange(ref this.currentScanInfoChanged, newValue, originalValue);
                }
                while ((object)currentValue != originalValue);
            }
        }

        /// <summary>
        /// Applies the same lock-free pattern as CurrentScanInfoChanged to the threats handler
        /// field.
        /// </summary>
        public event EventHandler CurrentScanThreatsChanged {
            add
            {
                EventHandler originalValue;
                EventHandler currentValue = this.currentScanThreatsChanged;
                do
                {
                    originalValue = currentValue;
                    var newValue = (EventHandler)Delegate.Combine(originalValue, value);

                    currentValue = System.Threading.Interlocked.CompareExchange(ref this.currentScanThreatsChanged, newValue, originalValue);
                }
                while ((object)currentValue != originalValue);
            }
            remove
            {
                EventHandler originalValue;
                EventHandler currentValue = this.currentScanThreatsChanged;
                do
                {
                    originalValue = currentValue;
                    var newValue = (EventHandler)Delegate.Remove(originalValue, value);

                    currentValue = System.Threading.Interlocked.CompareExchange(ref this.currentScanThreatsChanged, newValue, originalValue);
                }
                while ((object)currentValue != originalValue);
            }
        }

        public CurrentScanInfo CurrentScanInfo {
            get
            {
                return this.currentScanInfo;
            }
            // Raises the event only when != reports a different object; SafeInvoke is an extension
            // method, so calling it on the field while the field is null is legal C#.
            private set
            {
                if (this.currentScanInfo != value)
                {
                    this.currentScanInfo = value;
                    this.currentScanInfoChanged.SafeInvoke(this, EventArgs.Empty);
                }
            }
        }

        public CurrentScanThreats CurrentScanThreats {
            get
            {
                return this.currentScanThreats;
            }
            private set
            {
                if (this.currentScanThreats != value)
                {
                    this.currentScanThreats = value;
                    this.currentScanThreatsChanged.SafeInvoke(this, EventArgs.Empty);
                }
            }
        }

        public void Dispose() {
            this.disposables.Dispose();
        }

        private void HandleCurrentScanInfoChanged(CurrentScanInfoCallback callback) {
            // Logged before the snapshot is stored, so the trace appears even when no handler is
            // attached.
            Log.Trace(CultureInfo.InvariantCulture, "{0}. Current scan progress = {1}, Threats found = {2} , Files scanned = {3}", new object[] { "CurrentScanChanged", callback.Progress, callback.ThreatsFound, callback.FilesScannedCount });

            // A fresh object per callback means that a reader holding the previous snapshot never
            // sees its fields change under it.
            this.CurrentScanInfo = new CurrentScanInfo
            {
                Id = callback.Id,
                Reason = callback.Reason,
                Progress = callback.Progress,
                FilesScannedCount = callback.FilesScannedCount,
                LastScannedFile = callback.LastScannedFile,
                OneOfScanningFile = callback.OneOfScanningFile,
                ThreatsFound = callback.ThreatsFound,
                StartedAt = callback.StartedAt,
                ElapsedTime = callback.ElapsedTime,
                EstimatedTime = callback.EstimatedTime,
            };
        }

        private void HandleCurrentScanThreatsChanged(CurrentScanThreatsCallback callback) {
            // ToReadOnlyCollection gives readers the quarantined list as a read-only collection,
            // and CurrentScanData passes that collection to Reset on its own list.
            this.CurrentScanThreats = new CurrentScanThreats
            {
                Id = callback.Id,
                QuarantinedThreats = callback.QuarantinedThreats.ToReadOnlyCollection(),
            };
        }
    }
}
