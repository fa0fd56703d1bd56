/*
 * Sends clients the full whitelist as a WhitelistCallback whenever its items change. One
 * registration with the MultiRegistrationMultiSend option is created up front. Initialize attaches
 * to ItemsChanged and the handler calls Send, while Dispose detaches the handler before disposing
 * the registration.
 */
using System;
using System.Linq;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Callbacks;

namespace Suite.Service.Av.Communication.Handlers.Callbacks
{
    internal sealed class WhitelistCallbackService : ICallbackService
    {
        private readonly IWhitelist _whitelist;
        private readonly ICallbackRegistration _registration;

        public WhitelistCallbackService(IWhitelist whitelist, ICallbackRegistrar callbackRegistrar)
        {
            _whitelist = Check.NotNull(whitelist, nameof(whitelist));
            Check.NotNull(callbackRegistrar, nameof(callbackRegistrar));
            // ToArray copies the items when the callback is built, so the array sent does not
            // change with later whitelist edits. An empty whitelist produces an empty array.
            _registration = callbackRegistrar.Register(() => new WhitelistCallback { Whitelist = _whitelist.Items.ToArray() }, CallbackRegistrationOptions.MultiRegistrationMultiSend);
        }

        public void Initialize()
        {
            _whitelist.ItemsChanged += HandleItemsChanged;
        }

        public void Dispose()
        {
            _whitelist.ItemsChanged -= HandleItemsChanged;
            _registration.Dispose();
        }

        private void HandleItemsChanged(object sender, EventArgs e)
        {
            _registration.Send();
        }
    }
}
