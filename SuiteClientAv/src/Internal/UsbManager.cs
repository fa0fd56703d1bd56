using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Calvotor.Abstractions;
using Foundation.Abstractions.Threading;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Rpc.Client;
using Microsoft.Extensions.Logging;
using Suite.Common.Av.Communication;
using Suite.Common.Av.Communication.Commands;
using Suite.Common.Av.Communication.Queries;

namespace Suite.Client.Av.Internal
{
    /// <summary>
    /// Exported both as IUsbManager and as its own type; the container registration makes it one
    /// shared instance.
    /// </summary>
    [Export(typeof(IUsbManager))]
    [AutomaticDisposal]
    [Export]
    internal sealed class UsbManager : NotifyPropertyChanged, IUsbManager
    {
        private readonly IServiceManagement _serviceManagement;
        private readonly ILogger<UsbManager> _logger;

        /// <summary>
        /// initializes a new instance of <see cref="UsbManager"/> class
        /// </summary>
        /// <param name="logger">Service logger</param>
        /// <param name="serviceManagement">Service querry and command</param>
        public UsbManager(ILogger<UsbManager> logger, IServiceManagement serviceManagement)
        {
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(serviceManagement, nameof(serviceManagement));
            _serviceManagement = serviceManagement;
            _logger = logger;
        }

        /// <summary>
        /// Save Usb settings 
        /// </summary>
        /// <param name="element">Usb configurations</param>
        public async Task<bool> SaveUsbSettingsAsync(UsbSettingElements element)
        {
            // Only ServiceCommunicationException is caught, so callers see false when the service
            // cannot be reached; any other exception from the call still reaches the caller.
            try
            {
                await _serviceManagement.ExecuteAsync(new SaveUsbSettingCommand(element)).ConfigureAwait(false);
                return true;
            }
            catch (ServiceCommunicationException)
            {
                return false;
            }
        }

        /// <summary>
        /// Get Usb settings
        /// </summary>
        public async Task<UsbManagerResponse> GetUsbSettingsAsync()
        {
            try
            {
                // A null result means the service could not be reached, so callers must check for
                // null before reading settings.
                return await _serviceManagement.RequestAsync(new UsbManagerQuery()).ConfigureAwait(false);
            }
            catch (ServiceCommunicationException)
            {
                return null;
            }
        }

        /// <summary>
        /// Gets connected Usbs
        /// </summary>
        /// <returns>Attached Usb response object</returns>
        public async Task<AttachedUSBResponse> GetAttachedUsbAsync()
        {
            try
            {
                // Returns null rather than throwing when the service is unreachable; callers
                // cannot tell that apart from the service itself answering null.
                return await _serviceManagement.RequestAsync(new AttachedUSBQuery()).ConfigureAwait(false);
            }
            catch (ServiceCommunicationException)
            {
                return null;
            }
        }

        /// <summary>
        /// Sets usb white list
        /// </summary>
        /// <param name="element">Usb ID</param>
        /// <param name="usbName">Name of the usb device</param>
        public async Task<bool> SetUSBWhiteListAsync(USBElements element, string usbName)
        {
            try
            {
                // True only means the command went through without a communication failure; the
                // shown code does not inspect any result.
                await _serviceManagement.ExecuteAsync(new SetUsbWhitelistCommand(element, usbName)).ConfigureAwait(false);
                return true;
            }
            catch (ServiceCommunicationException)
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes usb white list id
        /// </summary>
        /// <param name="deleteUsb">List of usb id </param>
        /// <param name="count">Count of usb id</param>
        public async Task<bool> DeleteUSBWhiteListDataAsync(ObservableCollection<USBElements> deleteUsb, int count)
        {
            try
            {
                // The collection and count are passed on unchanged, with no check here that count
                // matches the collection's size.
                await _serviceManagement.ExecuteAsync(new DeleteUsbWhitelistCommand(deleteUsb, count)).ConfigureAwait(false);
                return true;
            }
            catch (ServiceCommunicationException)
            {
                return false;
            }
        }

        /// <summary>
        /// Gets whitelisted devices
        /// </summary>
        /// <returns>Attached Usb response object</returns>
        public async Task<AttachedUSBResponse> GetWhitelistedUsbAsync()
        {
            try
            {
                // The whitelist comes back in the same response type as attached devices, so one
                // consumer can handle both.
                return await _serviceManagement.RequestAsync(new WhitelistedUsbQuery()).ConfigureAwait(false);
            }
            catch (ServiceCommunicationException)
            {
                return null;
            }
        }

        /// <summary>
        /// Gets unfiltered USBs count
        /// </summary>
        /// <returns>USB count</returns>
        public async Task<AttachedUSBDrivesCountResponse> GetUnfilteredAttachedUsbsCountAsync()
        {
            try
            {
                // A null response means the count is unknown, which is not the same as zero
                // unfiltered drives.
                return await _serviceManagement.RequestAsync(new UnfilteredAttachedUSBQuery()).ConfigureAwait(false);
            }
            catch (ServiceCommunicationException)
            {
                return null;
            }
        }
    }
}
