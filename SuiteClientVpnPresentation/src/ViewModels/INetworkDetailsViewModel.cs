using System.ComponentModel;

using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Client.Vpn.Presentation.ViewModels
{
    /// <summary>
    ///     Provides the base contract for the view model that represents the VPN network details.
    /// </summary>
    public interface INetworkDetailsViewModel : IViewModel, ICleanableComponent, INotifyPropertyChanged, INotifyPropertySet
    {
#region Properties

        /// <summary>
        ///     Gets the name of the network to which the VPN service is connected.
        /// </summary>
        string Name
        {
            // Name of the connected network, read only from this contract.
            get;
        }

        /// <summary>
        ///     Gets a value indicating whether the connected network is secured with a passphrase.
        /// </summary>
        bool IsSecure
        {
            // Reported separately from IsWireless, so a wired network may also be flagged as
            // secure.
            get;
        }

        /// <summary>
        ///     Gets a value indicating whether the connected network corresponds to a wireless network.
        /// </summary>
        bool IsWireless
        {
            get;
        }

        /// <summary>
        ///     Gets a value indicating whether the device is connected to a network.
        /// </summary>
        bool IsConnectedToNetwork
        {
            // Kept apart from Name, so consumers can tell the no-network case from an empty name.
            get;
        }

#endregion
    }
}
