/*
 * Pushes the current activity list to callback subscribers. The constructor registers a persistent
 * ActivityCallback factory, and Initialize hooks the provider's ActivitiesChanged event. Each
 * change then calls Send on the registration, which has CreateActivityCallback to build its
 * payload. Dispose unhooks the event before disposing the registration.
 */
using System;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Callbacks;
using Suite.Service.Av.Activity;

namespace Suite.Service.Av.Communication.Handlers.Callbacks
{
    internal class ActivityCallbackService : ICallbackService, IContainerScopeService, IDisposable
    {
        private readonly IActivityProvider _activityProvider;
        private readonly ICallbackRegistration _callbackRegistration;

        public ActivityCallbackService(ICallbackRegistrar callbackRegistrar, IActivityProvider activityProvider)
        {
            Check.NotNull(callbackRegistrar, nameof(callbackRegistrar));
            Check.NotNull(activityProvider, nameof(activityProvider));

            _activityProvider = activityProvider;
            // The factory reads Activities each time it is called instead of capturing them here.
            _callbackRegistration = callbackRegistrar.Register<ActivityCallback>(CreateActivityCallback, CallbackRegistrationOptions.Persistent);
        }

        public void Initialize()
        {
            // Until Initialize runs, activity changes cause no Send.
            _activityProvider.ActivitiesChanged += OnActivitiesChanged;
        }

        public void Dispose()
        {
            // Unsubscribing first stops change events from calling Send on the registration after
            // it is disposed below.
            _activityProvider.ActivitiesChanged -= OnActivitiesChanged;

            _callbackRegistration.Dispose();
        }

        private void OnActivitiesChanged(object sender, EventArgs e)
        {
            _callbackRegistration.Send();
        }

        private ActivityCallback CreateActivityCallback()
        {
            return new ActivityCallback
                   {
                       Activities = _activityProvider.Activities
                   };
        }
    }
}
