/*
 * Pushes the USB manager's current scan item to clients whenever the manager raises USBScanEvent.
 * The registration's factory reads Item at the time the callback is built. The handler ignores its
 * event arguments and only calls Send, and Dispose detaches the handler before releasing the
 * registration.
 */
using System;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Callbacks;

namespace Suite.Service.Av.Communication.Handlers.Callbacks
{
    internal sealed class USBScanCallbackService : ICallbackService
    {
        private readonly IUsbManager _usbManager;
        private readonly ICallbackRegistration _registration;

        public USBScanCallbackService(IUsbManager usbManager, ICallbackRegistrar callbackRegistrar)
        {
            Check.NotNull(usbManager, nameof(usbManager));
            Check.NotNull(callbackRegistrar, nameof(callbackRegistrar));

            _usbManager = usbManager;
            // Item is assigned to the callback's Items property as returned, with no copy made
            // here.
            _registration = callbackRegistrar.Register(() => new USBScanCallback { Items = _usbManager.Item });
        }

        public void Initialize()
        {
            _usbManager.USBScanEvent += HandleUsbManagerScanEvent;
        }


        public void Dispose()
        {
            _usbManager.USBScanEvent -= HandleUsbManagerScanEvent;
            _registration.Dispose();
        }

        private void HandleUsbManagerScanEvent(object sender, EventArgs eventArgs)
        {
            _registration.Send();
        }
    }
}
