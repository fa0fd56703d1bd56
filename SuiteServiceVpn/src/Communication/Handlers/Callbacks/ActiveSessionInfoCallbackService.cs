/*
 * Pushes the current active VPN session information to callback subscribers each time it changes.
 * The constructor registers an ActiveSessionInfoCallback factory with the registrar. Initialize
 * subscribes to the session service's change event, and each change calls Send on that
 * registration. Dispose undoes both steps.
 */
using System;
using Foundation.Composition;
using Foundation.Rpc.Server;

using Foundation.Annotations;

using Suite.Common.Vpn.Communication.Callbacks;
using Suite.Service.Vpn.Statistics;

namespace Suite.Service.Vpn.Communication.Handlers.Callbacks
{
    /// <summary>
    /// A callback service for notifying active VPN session information
    /// </summary>
    internal sealed class ActiveSessionInfoCallbackService : ICallbackService, IContainerScopeService
    {
        private readonly IVpnActiveSessionInfoService _activeSessionInfoService;
        private readonly ICallbackRegistration _callbackRegistration;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActiveSessionInfoCallbackService"/> class.
        /// </summary>
        /// <param name="activeSessionInfoService">The active session info service</param>
        /// <param name="callbackRegistrar">The callback registrar</param>
        public ActiveSessionInfoCallbackService(IVpnActiveSessionInfoService activeSessionInfoService, ICallbackRegistrar callbackRegistrar)
        {
            Check.NotNull(activeSessionInfoService, nameof(activeSessionInfoService));
            Check.NotNull(callbackRegistrar, nameof(callbackRegistrar));

            _activeSessionInfoService = activeSessionInfoService;
            // The lambda reads ActiveSessionInfo each time it runs, not once at construction, so
            // every callback built from it carries the value current at that moment.
            _callbackRegistration = callbackRegistrar.Register<ActiveSessionInfoCallback>(() => new ActiveSessionInfoCallback()
            {
                SessionInfo = _activeSessionInfoService.ActiveSessionInfo
            });
        }

        /// <inheritdoc />
        public void Initialize()
        {
            // No change notifications go out until Initialize runs, even though the registration
            // already exists after construction.
            _activeSessionInfoService.ActiveSessionInfoChanged += OnActiveSessionInfoChanged;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Unsubscribing before disposing the registration keeps a late change event from
            // calling Send on a registration that is already disposed.
            _activeSessionInfoService.ActiveSessionInfoChanged -= OnActiveSessionInfoChanged;
            _callbackRegistration.Dispose();
        }

        private void OnActiveSessionInfoChanged(object sender, EventArgs e)
        {
            _callbackRegistration.Send();
        }
    }
}
