/*
 * Answers whether a feature is enabled and relays server-pushed feature changes as a .NET event.
 * IsFeatureEnabled first asks IFeatureExistence whether the key is known locally. If it is, the
 * local feature manager gives the answer; otherwise an IsFeatureEnabledQuery goes out through the
 * RPC service management. The constructor subscribes to FeatureCallback messages, and each message
 * raises FeatureChanged. Dispose ends that subscription, so the instance keeps receiving callbacks
 * until it is disposed.
 */
using System;
using System.Runtime.CompilerServices;
using Suite.Common.Communication.Callbacks;
using Suite.Common.Communication.Queries;
using Foundation.Annotations;
using Foundation.Common.Reactive;
using Foundation.Common.Resources;
using Foundation.Diagnostics;
using Foundation.Rpc.Client;
using Foundation.Sdk.Features;
using NLog;

namespace Suite.Client.Configuration
{
    internal sealed class ClientFeatureManager :
        IFeatureManager,
        IDisposable
    {
        private static readonly NLog.ILogger LOGGER = LogManager.GetCurrentClassLogger();

        private readonly Foundation.Rpc.Client.IServiceManagement _serviceManagement;
        private readonly Foundation.Sdk.Features.IFeatureManager _featureManager;
        private readonly IFeatureExistence _featureExistence;
        /// <summary>
        /// Held only so that Dispose can end the callback subscription made in the constructor.
        /// </summary>
        private readonly IDisposable _callbackSubscription;

        public ClientFeatureManager(
            Foundation.Rpc.Client.IServiceManagement serviceManagement,
            Foundation.Rpc.Client.ICallbackObservable callbackObservable,
            Foundation.Sdk.Features.IFeatureManager featureManager,
            IFeatureExistence featureExistence)
        {
            Check.NotNull(serviceManagement, nameof(serviceManagement));
            Check.NotNull(callbackObservable, nameof(callbackObservable));
            Check.NotNull(featureManager, nameof(featureManager));
            Check.NotNull(featureExistence, nameof(featureExistence));

            _serviceManagement = serviceManagement;
            _featureManager = featureManager;
            _featureExistence = featureExistence;

            _callbackSubscription = callbackObservable.GetObservable<FeatureCallback>().Subscribe(HandleFeatureCallback);
        }

        public event EventHandler<FeatureChangedEventArgs> FeatureChanged;

        public void Dispose() => _callbackSubscription.Dispose();

        public bool IsFeatureEnabled(FeatureKey featureKey)
        {
            bool featureExist = _featureExistence.IsFeatureExist(featureKey);
            if (featureExist)
            {
                bool result = _featureManager.IsFeatureEnabled(featureKey);
                LOGGER.Trace(string.Format(Strings.IsFeatureEnabled, featureKey, result));
                return result;
            }

            // Only ServiceCommunicationException is caught here. A failed request is logged and
            // reported as disabled, so callers cannot tell a disabled feature from an unreachable
            // service.
            try
            {
                IsFeatureEnabledResponse response = _serviceManagement.Request<IsFeatureEnabledResponse>(new IsFeatureEnabledQuery { FeatureKey = featureKey });
                LOGGER.Trace(string.Format(Strings.IsFeatureEnabled, featureKey, response.Value));
                return response.Value;
            }
            catch (ServiceCommunicationException ex)
            {
                LOGGER.Error(ex, string.Format(Strings.CannotDetectFeature, featureKey));
                return false;
            }
        }

        /// <summary>
        /// The null-conditional invoke skips raising the event when no handler is attached. The
        /// callback's key and enabled state are passed through unchanged.
        /// </summary>
        void HandleFeatureCallback(FeatureCallback callback) => FeatureChanged?.Invoke(this, new FeatureChangedEventArgs(callback.FeatureKey, callback.IsFeatureEnabled));
    }
}
