/*
 * Answers whether a feature key is enabled and pushes every later feature change to the client.
 * The constructor subscribes to the feature manager's FeatureChanged event. Each raised change is
 * forwarded as a FeatureCallback over the callback channel, and Dispose removes the subscription.
 * Queries are answered synchronously from IsFeatureEnabled.
 */
using Foundation.Annotations;
using Foundation.Rpc;
using Foundation.Rpc.Server;
using Foundation.Sdk.Features;
using Suite.Common.Communication.Callbacks;
using Suite.Common.Communication.Queries;
using System;
using System.Threading.Tasks;

namespace Suite.Service.Communication.Handlers.Queries
{
    internal sealed class IsFeatureEnabledQueryHandler : Handler<Query, IsFeatureEnabledQuery>, IQueryHandler, IDisposable
    {
        public IsFeatureEnabledQueryHandler(IFeatureManager featureManager, ICallbackChannel callbackChannel)
        {
            Check.NotNull(featureManager, nameof(featureManager));
            Check.NotNull(callbackChannel, nameof(callbackChannel));

            _featureManager = featureManager;
            _callbackChannel = callbackChannel;
            // Through this subscription the feature manager holds a reference to this handler
            // until Dispose runs.
            _featureManager.FeatureChanged += _featureManagerFeatureChanged;
        }

        public Task<Response> HandleAsync(Query query, ICallerIdentity callerIdentity)
        {
            var isFeatureEnabledQuery = AsHandleable(query);
            var value = _featureManager.IsFeatureEnabled(isFeatureEnabledQuery.FeatureKey);

            return Task.FromResult<Response>(new IsFeatureEnabledResponse { Value = value });
        }
        
        public void Dispose()
        {
            // Detaching stops callbacks after disposal and releases the feature manager's hold on
            // this handler.
            _featureManager.FeatureChanged -= _featureManagerFeatureChanged;
        }
        
        private void _featureManagerFeatureChanged(object sender, FeatureChangedEventArgs e)
        {
            _callbackChannel.SendCallback(new FeatureCallback
            {
                FeatureKey = e.FeatureKey,
                IsFeatureEnabled = e.IsFeatureEnabled
            });
        }

        private readonly IFeatureManager _featureManager;
        private readonly ICallbackChannel _callbackChannel;
    }
}
