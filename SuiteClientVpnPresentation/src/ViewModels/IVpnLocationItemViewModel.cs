using System.ComponentModel;

using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Vpn.Presentation.ViewModels
{
    /// <summary>
    ///     Base contract for the view model that represents a location entry within the VPN presentation layer.
    /// </summary>
    public interface IVpnLocationItemViewModel : IViewModel, ICleanableComponent, INotifyPropertyChanged, INotifyPropertySet
    {
#region Properties

        /// <summary>
        ///     Gets the location code.
        /// </summary>
        string Code
        {
            // Code of the location, kept apart from CountryCode below.
            get;
        }

        /// <summary>
        ///     Gets the location name.
        /// </summary>
        string Name
        {
            get;
        }

        /// <summary>
        ///     Gets the country code.
        /// </summary>
        string CountryCode
        {
            // A location carries both its own code and the code of its country.
            get;
        }

        /// <summary>
        ///     Gets the country name.
        /// </summary>
        string CountryName
        {
            get;
        }

        /// <summary>
        ///     Gets a value indicating whether this instance is a sublocation.
        /// </summary>
        bool IsSublocation
        {
            // True when the entry is a sublocation rather than a top level location.
            get;
        }

        /// <summary>
        ///     Gets a value indicating whether this instance is connected.
        /// </summary>
        bool IsConnected
        {
            // Settable, so the owning list can update this flag when the connected location
            // changes.
            get; set;
        }

        /// <summary>
        ///     Gets the connect command.
        /// </summary>
        IPresentationCommand ConnectCommand
        {
            // Each item carries its own command to connect to that location.
            get;
        }

#endregion
    }
}
