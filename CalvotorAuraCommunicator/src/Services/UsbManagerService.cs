/*
 * Exposes USB device control by forwarding each call to the communication service, adding no
 * checks and no transformation beyond passing some arguments by ref. Reads return collections or
 * settings produced by that service, and writes pass the given data straight through.
 */
using System.Collections.ObjectModel;
using Calvotor.Aura.Communicator.Communication;
using Calvotor.Aura.Communicator.Communication.Models;
using Microsoft.Extensions.Logging;
using static Foundation.Annotations.Check;

namespace Calvotor.Aura.Communicator.Services
{
    internal class UsbManagerService : IUsbManagerService
    {
        private readonly ICommunicationService _communicationService;
        private readonly ILogger<UsbManagerService> _logger;

        public UsbManagerService(ICommunicationService communicationService,
            ILogger<UsbManagerService> logger)
        {
            NotNull(communicationService, nameof(communicationService));
            NotNull(logger, nameof(logger));

            _communicationService = communicationService;
            _logger = logger;
        }

        public void SetUSBSetting(USBManagerData usbManagerSetting) => 
            _communicationService.SetUSBSetting(ref usbManagerSetting);

        /// <summary>
        /// Starts from a new default USBManagerData that the service fills through the ref
        /// argument, then returns that filled instance.
        /// </summary>
        public USBManagerData GetUSBSetting()
        {
            var setting = new USBManagerData();
            _communicationService.GetUSBSetting(ref setting);

            return setting;
        }

        public ReadOnlyCollection<USBDeviceData> GetAttachedUSB() =>
            _communicationService.GetAttachedUSB();

        public ReadOnlyCollection<USBDeviceData> GetWhitelistedUSB() =>
            _communicationService.GetWhitelistedUSB();

        public void SetUSBWhitelist(USBDeviceData attachedUSB,
            string usbName) =>
            _communicationService.SetUSBWhitelist(ref attachedUSB, usbName);

        /// <summary>
        /// The array and count are forwarded as given; count is not checked against
        /// deleteUSB.Length here.
        /// </summary>
        public void DeleteUSBWhitelist(USBDeviceData[] deleteUSB,
            int count) =>
            _communicationService.DeleteUSBWhitelist(ref deleteUSB, count);

        public int GetUnfilteredAttachedUsbsCount() => _communicationService.GetUnfilteredAttachedUsbsCount();
    }
}
