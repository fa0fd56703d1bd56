/*
 * Sends clients the quarantine's last-updated date whenever it changes. The constructor registers
 * a factory that reads UpdatedDate, Initialize subscribes to UpdatedDateChanged, and the handler
 * calls Send. Dispose unsubscribes before disposing the registration.
 */
using System;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Callbacks;

namespace Suite.Service.Av.Communication.Handlers.Callbacks
{
    internal sealed class QuarantineUpdatedDateCallbackService : ICallbackService
    {
        private readonly IQuarantine _quarantine;
        private readonly ICallbackRegistration _registration;

        public QuarantineUpdatedDateCallbackService(IQuarantine quarantine, ICallbackRegistrar callbackRegistrar)
        {
            Check.NotNull(quarantine, nameof(quarantine));
            Check.NotNull(callbackRegistrar, nameof(callbackRegistrar));

            _quarantine = quarantine;
            // The date is read inside the lambda, so each callback carries the value current when
            // it is built, not the value from when the service was constructed.
            _registration = callbackRegistrar.Register(() => new QuarantineUpdatedDateCallback {
                UpdatedDate = _quarantine.UpdatedDate
            });
        }

        public void Initialize()
        {
            _quarantine.UpdatedDateChanged += HandleUpdatedDateChanged;
        }

        public void Dispose()
        {
            _quarantine.UpdatedDateChanged -= HandleUpdatedDateChanged;
            _registration.Dispose();
        }

        private void HandleUpdatedDateChanged(object sender, EventArgs e)
        {
            _registration.Send();
        }
    }
}
