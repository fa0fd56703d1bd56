/*
 * Tracks which suite environment the server reports through callbacks and mirrors it into a
 * test-environment flag. The constructor already subscribes to SuiteEnvironmentCallback messages,
 * so each callback sets Environment. When the value changes, the setter writes the flag into the
 * IsTestEnvironment value provider and raises EnvironmentChanged. Initialize registers an
 * initialization routine that waits for the next callback, and Dispose ends the subscription.
 */
namespace Suite.Client.Account
{
    using System;
    using System.Threading.Tasks;
    using Common;
    using Common.Communication.Callbacks;
    using Foundation.Annotations;
    using Foundation.Common;
    using Foundation.Common.Data;
    using Foundation.Common.Reactive;
    using Foundation.Composition;
    using Foundation.Rpc.Client;
    using Foundation.Sdk.Composition.Modularity;

    internal sealed class SuiteEnvironmentService : ISuiteEnvironmentProvider, IInitializable, IDisposable
    {
        private readonly IInitializationRoutines initializationRoutines;
        private readonly ICallbackObservable callbackObservable;
        private readonly DisposableBag disposableBag;
        private readonly IObservable<SuiteEnvironmentCallback> signalRObservable;
        private readonly IValueProvider<Bool> suiteEnvironmentTestProvider;

        /// <summary>
        /// Holds default(SuiteEnvironment) until the first callback arrives.
        /// </summary>
        private SuiteEnvironment environment;
        private EventHandler environmentChanged;

        public SuiteEnvironmentService(IInitializationRoutines initializationRoutines, ICallbackObservable callbackObservable, IValueProviderCatalog valueProviderCatalog)
        {
            Check.NotNull(initializationRoutines, nameof(initializationRoutines));
            Check.NotNull(callbackObservable, nameof(callbackObservable));
            Check.NotNull(valueProviderCatalog, nameof(valueProviderCatalog));

            this.initializationRoutines = initializationRoutines;
            this.callbackObservable = callbackObservable;
            this.suiteEnvironmentTestProvider = valueProviderCatalog.Get<Bool>(Foundation.Sdk.SdkValueProvider.IsTestEnvironment);
            this.signalRObservable = callbackObservable.GetObservable<SuiteEnvironmentCallback>();
            this.disposableBag = new DisposableBag(1);
            // Subscribing here rather than in Initialize means callbacks received before
            // Initialize still update Environment.
            this.disposableBag.Add(this.signalRObservable.Subscribe(OnSuiteEnvironmentCallback));
        }

        public event EventHandler EnvironmentChanged
        {
            add { this.environmentChanged += value; }
            remove { this.environmentChanged -= value; }
        }

        public SuiteEnvironment Environment
        {
            get
            {
                return this.environment;
            }

            private set
            {
                if (this.environment != value)
                {
                    this.environment = value;
                    // The flag is true only for SuiteEnvironment.Test; the result of TrySetValue
                    // is not checked.
                    this.suiteEnvironmentTestProvider.TrySetValue(new Bool(value == SuiteEnvironment.Test));
                    this.environmentChanged.SafeInvoke(this, EventArgs.Empty);
                }
            }
        }

        public void Initialize()
        {
            // Task.Run starts the wait at once, and the registered task completes when the next
            // callback arrives. A ServiceCommunicationException also ends it without error, so
            // initialization can finish even when no environment was received.
            this.initializationRoutines.RegisterInitializationRoutine(Task.Run(async () =>
            {
                try
                {
                    await this.signalRObservable.GetNextAsync().ConfigureAwait(false);
                }
                catch (ServiceCommunicationException)
                {
                    // NOOP
                }
            }));
        }

        public void Dispose()
        {
            // Only the callback subscription is released; EnvironmentChanged handlers stay
            // attached.
            this.disposableBag.Dispose();
        }

        private void OnSuiteEnvironmentCallback(SuiteEnvironmentCallback callback)
        {
            this.Environment = callback.Environment;
        }
    }
}
