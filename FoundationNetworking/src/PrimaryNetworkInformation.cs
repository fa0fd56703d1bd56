/*
 * Tracks the network that the machine's primary IPv4 hardware interface is on, and exposes it as
 * four observable properties: a name, whether it is secure, whether it is wireless and whether it
 * is connected. Initialize must be called first; it takes an initial reading and subscribes to the
 * provider's IPv4 and IPv6 change events and to the auto-configuration ConnectionCompleted event.
 * Every one of those events leads to Refresh, which gets a tuple from GetWlanInfo and copies its
 * four values into the properties. Dispose removes the same three handlers.
 */
using System;
using System.Globalization;
using NLog;
using Foundation.Common.Networking.Wireless.Notification.AutoConfiguration;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Networking;
using Foundation.Composition;
using Foundation.Networking.Wireless;

namespace Foundation.Networking
{
    internal sealed class PrimaryNetworkInformation : NotifyPropertyChanged, IPrimaryNetworkInformation, IInitializable, IDisposable
    {
        private static readonly ILogger LOGGER = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Supplies the primary interface index and raises the change events that drive every
        /// refresh after Initialize.
        /// </summary>
        private readonly IPrimaryNetworkInterfaceProvider networkStatus;
        /// <summary>
        /// Queried on each refresh to decide whether the primary interface is wireless and, if so,
        /// to read its profile and state.
        /// </summary>
        private readonly IWlanService wlanService;
        private readonly IAutoConfigurationEvents autoConfigurationEvents;

        /// <summary>
        /// Until Initialize runs, the name is empty and the three flags hold false.
        /// </summary>
        private string name;
        private bool isSecure;
        private bool isWireless;
        private bool isConnectedToNetwork;

        public PrimaryNetworkInformation(IPrimaryNetworkInterfaceProvider primaryNetworkInterfaceProvider,
                                         IWlanService wlanService,
                                         IAutoConfigurationEvents autoConfigurationEvents)
        {
            // All three dependencies are used later without further checks, so null is rejected
            // here.
            Check.NotNull(primaryNetworkInterfaceProvider, nameof(primaryNetworkInterfaceProvider));
            Check.NotNull(wlanService, nameof(wlanService));
            Check.NotNull(autoConfigurationEvents, nameof(autoConfigurationEvents));

            this.networkStatus = primaryNetworkInterfaceProvider;
            this.wlanService = wlanService;
            this.autoConfigurationEvents = autoConfigurationEvents;

            this.name = string.Empty;
        }

        public string Name
        {
            get => this.name;

            // The setters are private, so these values change only through Refresh.
            private set => this.SetProperty(ref this.name, value);
        }

        public bool IsSecure
        {
            get => this.isSecure;

            private set => this.SetProperty(ref this.isSecure, value);
        }

        public bool IsWireless
        {
            get => this.isWireless;

            private set => this.SetProperty(ref this.isWireless, value);
        }

        public bool IsConnectedToNetwork
        {
            get => this.isConnectedToNetwork;

            private set => this.SetProperty(ref this.isConnectedToNetwork, value);
        }

        public void Initialize()
        {
            // Reading before subscribing means the properties hold a value even if no change event
            // ever arrives.
            this.Refresh(this.networkStatus.PrimaryIPv4HardwareNetworkInterface);
            this.networkStatus.PrimaryIPv4HardwareNetworkInterfaceChanged +=
                this.HandlePrimaryIPv4NetworkInterfaceChanged;
            this.networkStatus.PrimaryIPv6HardwareNetworkInterfaceChanged +=
                this.HandlePrimaryIPv6NetworkInterfaceChanged;
            // A completed WLAN connection can change the profile or state while the primary index
            // stays the same, so the current interface is read again.
            this.autoConfigurationEvents.ConnectionCompleted += this.HandleConnectionCompleted;
        }

        public void Dispose()
        {
            // Removes exactly the handlers Initialize added; the last reading stays in the
            // properties.
            this.networkStatus.PrimaryIPv4HardwareNetworkInterfaceChanged -=
                this.HandlePrimaryIPv4NetworkInterfaceChanged;
            this.networkStatus.PrimaryIPv6HardwareNetworkInterfaceChanged -=
                this.HandlePrimaryIPv6NetworkInterfaceChanged;
            this.autoConfigurationEvents.ConnectionCompleted -= this.HandleConnectionCompleted;
        }

        private void HandlePrimaryIPv6NetworkInterfaceChanged(object sender,
                                                              PrimaryNetworkInterfaceChangedEventArgs e)
        {
            LOGGER.Trace(CultureInfo.InvariantCulture,
                         "{0}(sender,{1}<{2}>,{3}<{4}>,{5}<{6}>)",
                         nameof(this.HandlePrimaryIPv6NetworkInterfaceChanged),
                         nameof(e.OldValue),
                         e.OldValue,
                         nameof(e.NewValue),
                         e.NewValue,
                         nameof(e.Sleeping),
                         e.Sleeping);
            // The IPv6 indexes in the event are only logged; the refresh reads the current primary
            // IPv4 interface, so the properties keep describing IPv4.
            this.Refresh(this.networkStatus.PrimaryIPv4HardwareNetworkInterface);
        }

        private void HandlePrimaryIPv4NetworkInterfaceChanged(object sender,
                                                              PrimaryNetworkInterfaceChangedEventArgs e)
        {
            LOGGER.Trace(CultureInfo.InvariantCulture,
                         "{0}(sender,{1}<{2}>,{3}<{4}>,{5}<{6}>)",
                         nameof(this.HandlePrimaryIPv4NetworkInterfaceChanged),
                         nameof(e.OldValue),
                         e.OldValue,
                         nameof(e.NewValue),
                         e.NewValue,
                         nameof(e.Sleeping),
                         e.Sleeping);
            // Uses the index carried by the event instead of asking the provider again.
            this.Refresh(e.NewValue);
        }

        private void HandleConnectionCompleted(object sender, ValueEventArgs<ConnectionCompletedNotification> e)
        {
            LOGGER.Trace(CultureInfo.InvariantCulture,
                         "{0}({1}<{2}>) called",
                         nameof(this.HandleConnectionCompleted),
                         nameof(e.Value.Details),
                         e.Value.Details);
            // The notification details are only logged; the refresh reads whatever the provider
            // currently reports as the primary IPv4 interface.
            this.Refresh(this.networkStatus.PrimaryIPv4HardwareNetworkInterface);
        }

        private void Refresh(NetworkInterfaceIndex primaryInterfaceIndex)
        {
            LOGGER.Trace("{0}({1}<{2}>) called",
                         nameof(this.Refresh),
                         nameof(primaryInterfaceIndex),
                         primaryInterfaceIndex);

            // Any failure, including one from the WLAN query, is logged and then rethrown
            // unchanged, so it reaches the event raiser or the Initialize caller that started this
            // refresh.
            try
            {
                var info = GetWlanInfo(primaryInterfaceIndex);
                LOGGER.Trace(
                    CultureInfo.InvariantCulture,
                    "Refresh(...) => Refresh({0}={1}, {2}={3}, {4}={5}, {6}={7})",
                    nameof(info.Name),
                    info.Name,
                    nameof(info.IsSecure),
                    info.IsSecure,
                    nameof(info.IsWireless),
                    info.IsWireless,
                    nameof(info.IsConnectedToNetwork),
                    info.IsConnectedToNetwork
                );
                // The properties are assigned one after another, each through the base class's
                // SetProperty.
                this.Name = info.Name;
                this.IsSecure = info.IsSecure;
                this.IsWireless = info.IsWireless;
                this.IsConnectedToNetwork = info.IsConnectedToNetwork;
            }
            catch (Exception exception)
            {
                LOGGER.Error(exception);
                throw;
            }
        }

        /// <summary>
        /// Chooses among three cases: an Unknown index gives ("", true, false, false); an interface
        /// for which the WLAN query succeeds gives its profile name, its security, true and its
        /// connection state; any other interface gives ("LAN", true, false, true).
        /// </summary>
        private (string Name, bool IsSecure, bool IsWireless, bool IsConnectedToNetwork) GetWlanInfo(
            NetworkInterfaceIndex primaryInterfaceIndex)
        {
            // If the primary interface is unknown, we can safely assume that there is
            // no internet connection.
            if (primaryInterfaceIndex == NetworkInterfaceIndex.Unknown)
            {
                return (string.Empty, /* IsSecure = */ true, /* IsWireless = */ false, false);
            }

            // The WLAN service is addressed by interface GUID, so the index is converted first.
            var interfaceGuid = primaryInterfaceIndex.GetNetworkInterfaceGuid();
            if (this.wlanService.TryQueryWirelessConnectionInfo(interfaceGuid, out var connectionInfo))
            {
                return (connectionInfo.ProfileName, connectionInfo.IsSecure, /* IsWireless = */ true,
                        connectionInfo.IsConnected);
            }

            // We have the requirement to describe the network interface which doesn't offer WLAN connection info as a LAN network.
            return (Name: "LAN", IsSecure: true, /* IsWireless = */ false, /* IsConnectedToNetwork = */ true);
        }
    }
}
