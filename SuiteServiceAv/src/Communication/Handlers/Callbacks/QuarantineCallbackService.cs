/*
 * Keeps clients informed of the quarantine contents and of whether a remove-or-ignore operation is
 * running. A single registration builds a QuarantineChangedCallback from the current items and
 * flag. Either of the two quarantine change events triggers Send, and Dispose detaches both
 * handlers before releasing the registration.
 */
using System;
using System.Linq;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Callbacks;

namespace Suite.Service.Av.Communication.Handlers.Callbacks
{
    internal sealed class QuarantineCallbackService : ICallbackService
    {
        private readonly IQuarantine _quarantine;
        private readonly ICallbackRegistration _registration;

        public QuarantineCallbackService(IQuarantine quarantine, ICallbackRegistrar callbackRegistrar)
        {
            Check.NotNull(callbackRegistrar, nameof(callbackRegistrar));

            _quarantine = Check.NotNull(quarantine, nameof(quarantine));
            // ToArray copies the items into a new array each time the factory runs, so the
            // callback holds a fixed list. An empty quarantine yields an empty array.
            _registration = callbackRegistrar.Register(() => new QuarantineChangedCallback {
                Items = _quarantine.Items.ToArray(),
                IsRemovingOrIgnoring = _quarantine.IsRemovingOrIgnoring
            }, CallbackRegistrationOptions.MultiRegistrationMultiSend);
        }

        public void Initialize()
        {
            _quarantine.ItemsChanged += HandleItemsChanged;
            _quarantine.IsRemovingOrIgnoringChanged += HandleIsRemovingChanged;
        }

        public void Dispose()
        {
            _quarantine.ItemsChanged -= HandleItemsChanged;
            _quarantine.IsRemovingOrIgnoringChanged -= HandleIsRemovingChanged;
            _registration.Dispose();
        }

        private void HandleItemsChanged(object sender, EventArgs e)
        {
            _registration.Send();
        }

        private void HandleIsRemovingChanged(object sender, EventArgs e)
        {
            _registration.Send();
        }
    }
}
