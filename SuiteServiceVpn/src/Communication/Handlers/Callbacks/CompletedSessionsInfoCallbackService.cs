/*
 * Pushes the completed-session list to RPC clients. The constructor registers a factory that
 * builds a callback from the service's current Sessions, and each SessionsChanged event calls Send
 * on that registration. Initialize must run before change events are forwarded, and Dispose
 * unsubscribes before disposing the registration.
 */
using System;
using Suite.Common.Vpn.Communication.Callbacks;
using Suite.Service.Communication.Handlers;
using Suite.Service.Vpn.Statistics;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Rpc.Server;

namespace Suite.Service.Vpn.Communication.Handlers.Callbacks
{
    [ExportAs(typeof(ICallbackService))]
    internal sealed class CompletedSessionsInfoCallbackService : ICallbackService
    {
        private readonly ICallbackRegistration callbackRegistration;
        private readonly IVpnCompletedSessionsInfoService completedSessionsInfoService;

        public CompletedSessionsInfoCallbackService(
            IVpnCompletedSessionsInfoService historyService,
            ICallbackRegistrar callbackRegistrar)
        {
            Check.NotNull(historyService, nameof(historyService));
            Check.NotNull(callbackRegistrar, nameof(callbackRegistrar));
            completedSessionsInfoService = historyService;
            // Registering in the constructor, before Initialize subscribes, puts the factory in
            // place before any change event can call Send.
            callbackRegistration = callbackRegistrar.Register(CreateCompletedSessionsInfoChangedCallback);
        }

        public void Initialize()
        {
            completedSessionsInfoService.SessionsChanged += OnCompletedSessionInfoChanged;
        }

        public void Dispose()
        {
            completedSessionsInfoService.SessionsChanged -= OnCompletedSessionInfoChanged;
            callbackRegistration.Dispose();
        }

        /// <summary>
        /// Both event arguments are unused; Send takes no data, so the content comes from the
        /// factory registered in the constructor.
        /// </summary>
        private void OnCompletedSessionInfoChanged(object e, EventArgs o)
        {
            callbackRegistration.Send();
        }

        private CompletedSessionsInfoChangedCallback CreateCompletedSessionsInfoChangedCallback()
        {
            return new CompletedSessionsInfoChangedCallback
            {
                Sessions = completedSessionsInfoService.Sessions
            };
        }
    }
}
