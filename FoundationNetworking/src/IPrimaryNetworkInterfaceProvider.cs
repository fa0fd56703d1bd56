using System;
using Foundation.Common.Networking;

namespace Foundation.Networking
{
    /// <summary>
    /// Tracks the interfaces with the lowest route metric to the default gateway, per address
    /// family, with and without tunnel interfaces.
    /// </summary>
    public interface IPrimaryNetworkInterfaceProvider
    {
        NetworkInterfaceIndex PrimaryIPv4NetworkInterface { get; }

        NetworkInterfaceIndex PrimaryIPv4HardwareNetworkInterface { get; }

        NetworkInterfaceIndex PrimaryIPv6NetworkInterface { get; }

        NetworkInterfaceIndex PrimaryIPv6HardwareNetworkInterface { get; }

        event EventHandler<PrimaryNetworkInterfaceChangedEventArgs> PrimaryIPv4NetworkInterfaceChanged;

        event EventHandler<PrimaryNetworkInterfaceChangedEventArgs> PrimaryIPv4HardwareNetworkInterfaceChanged;

        event EventHandler<PrimaryNetworkInterfaceChangedEventArgs> PrimaryIPv6NetworkInterfaceChanged;

        event EventHandler<PrimaryNetworkInterfaceChangedEventArgs> PrimaryIPv6HardwareNetworkInterfaceChanged;
    }
}
