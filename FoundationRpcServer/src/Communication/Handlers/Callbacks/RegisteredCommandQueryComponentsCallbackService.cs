/*
 * Pushes the current list of registered command and query components to clients as a callback
 * whenever the registry reports a change. The constructor registers a factory with the callback
 * registrar, and the returned registration is what later sends and is finally disposed. Initialize
 * must run for change events to be observed at all. Dispose unhooks the event before disposing the
 * registration.
 */
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Rpc.Communication;
using Foundation.Rpc.Server.Internal;
using System;
using System.Linq;

namespace Foundation.Rpc.Server.Communication.Handlers.Callbacks
{
    internal sealed class RegisteredCommandQueryComponentsCallbackService : ICallbackService, IContainerScopeService
    {
        private readonly CommandQueryComponentRegistry _commandQueryComponentRegistry;
        private readonly ICallbackRegistration _callbackRegistration;

        public RegisteredCommandQueryComponentsCallbackService(
            CommandQueryComponentRegistry commandQueryComponentRegistry,
            ICallbackRegistrar callbackRegistrar)
        {
            Check.NotNull(commandQueryComponentRegistry, nameof(commandQueryComponentRegistry));
            Check.NotNull(callbackRegistrar, nameof(callbackRegistrar));

            _commandQueryComponentRegistry = commandQueryComponentRegistry;
            // A factory is registered instead of a ready callback, so each callback built from it
            // reflects the registry contents at that moment.
            _callbackRegistration = callbackRegistrar.Register(RegisteredCommandQueryComponentsCallbackFactory);
        }

        public void Initialize()
        {
            _commandQueryComponentRegistry.RegisteredComponentsChanged += HandleRegisteredComponentsChanged;
        }

        public void Dispose()
        {
            _commandQueryComponentRegistry.RegisteredComponentsChanged -= HandleRegisteredComponentsChanged;
            _callbackRegistration.Dispose();
        }

        private void HandleRegisteredComponentsChanged(object sender, EventArgs eventArgs)
        {
            // The event arguments are not used; the full component list is read from the registry
            // by the factory.
            _callbackRegistration.Send();
        }

        private RegisteredCommandQueryComponentsChangedCallback RegisteredCommandQueryComponentsCallbackFactory()
        {
            // ToArray copies the sequence, so the callback holds a snapshot that later registry
            // changes do not alter.
            return new RegisteredCommandQueryComponentsChangedCallback
            {
                RegisteredComponents = _commandQueryComponentRegistry.RegisteredComponents.ToArray()
            };
        }
    }
}
