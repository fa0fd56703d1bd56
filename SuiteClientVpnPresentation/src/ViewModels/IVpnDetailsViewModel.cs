using System;
using System.ComponentModel;

using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;

using Suite.Client.Presentation.ViewModels;
using Suite.Client.Presentation.Workflows.Dashboard;
using Suite.Client.Vpn.Connection;

namespace Suite.Client.Vpn.Presentation.ViewModels
{
    /// <summary>
    ///     Base contract for the view model that implements the details of the <see cref="IVpnDashboardCardViewModel" /> instance.
    /// </summary>
    /// <seealso cref="Suite.Client.Presentation.ViewModels.INavigationPageViewModel" />
    public interface IVpnDetailsViewModel : INavigationPageViewModel, ICleanableComponent, INotifyPropertyChanged, INotifyPropertySet
    {
#region Properties

        /// <summary>
        ///     Gets the view model that represents the details for the network to which the VPN service is
        ///     connected.
        /// </summary>
        /// <value>The network details.</value>
        INetworkDetailsViewModel NetworkDetails
        {
            // Same network details contract the dashboard card exposes, so both screens can read
            // the same data.
            get;
        }

        /// <summary>
        ///     Gets the connection state.
        /// </summary>
        /// <value>The connection state.</value>
        ConnectionState ConnectionState
        {
            // Typed connection state, while the card exposes only status text.
            get;
        }

        /// <summary>
        ///     Gets a value indicating whether the current network is secured.
        /// </summary>
        /// <value><c>true</c> if the current network is secured; otherwise <c>false</c>.</value>
        bool IsSecureNetwork
        {
            // Network security flag on the page itself, in addition to IsSecure on NetworkDetails.
            get;
        }

        /// <summary>
        ///     Gets a value indicating whether the encryption is enabled or not.
        /// </summary>
        /// <value><c>true</c> if the encryption is enabled; otherwise <c>false</c>.</value>
        bool IsEncrypted
        {
            // Reported separately from IsSecureNetwork, so encryption status and network security
            // are two distinct flags.
            get;
        }

        /// <summary>
        ///     Gets the selected location.
        /// </summary>
        /// <value>The location.</value>
        string Location
        {
            // Location shown as text, not as a location item view model.
            get;
        }

        /// <summary>
        ///     Gets the session duration.
        /// </summary>
        /// <value>
        ///     The session duration.
        /// </value>
        TimeSpan SessionDuration
        {
            // Exposed as a TimeSpan, so any formatting is left to the view.
            get;
        }

        /// <summary>
        ///     Gets the command that opens the view to display the recent sessions of the VPN service.
        /// </summary>
        IPresentationCommand OpenHistoryCommand
        {
            // Navigates to the session history view.
            get;
        }

        /// <summary>
        ///     Gets the command that opens the available servers locations of the VPN service.
        /// </summary>
        IPresentationCommand OpenLocationsCommand
        {
            // Navigates to the server locations view; IsSelectLocationsAvailable reports whether
            // its button is active.
            get;
        }

        /// <summary>
        ///     Gets the command that opens the web page with more information
        ///     about the VPN service.
        /// </summary>
        IPresentationCommand LearnMoreCommand
        {
            // Opens a web page with more information about the service.
            get;
        }

        /// <summary>
        ///     Gets the view model that represents the footer of the page.
        /// </summary>
        IFooterViewModel Footer
        {
            get;
        }

        /// <summary>
        ///     Gets the home information service.
        /// </summary>
        IHomeInfoService HomeInfoService
        {
            // Home information service exposed on the page contract itself.
            get;
        }

        /// <summary>
        ///     Gets the view model that represents the educational information view model.
        /// </summary>
        IVpnEducationInfoViewModel EducationInfo
        {
            // Its IsActive property controls whether the educational message is visible.
            get;
        }

        /// <summary>
        ///     Gets the displayed status message.
        /// </summary>
        /// <value>The status message.</value>
        string StatusMessage
        {
            // Main status text; SubStatusMessage and ToolTip hold the secondary texts.
            get;
        }

        /// <summary>
        ///     Gets the status sub message.
        /// </summary>
        /// <value>The status sub message.</value>
        string SubStatusMessage
        {
            get;
        }

        /// <summary>
        ///     Gets the tool tip.
        /// </summary>
        /// <value>The tool tip.</value>
        string ToolTip
        {
            get;
        }

        /// <summary>
        ///     Gets a value whether the ViewModel is busy or not.
        /// </summary>
        /// <value>The busy.</value>
        bool IsBusy
        {
            // Read only, while IsEnabled below is also settable.
            get;
        }

        /// <summary>
        ///     Gets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is enabled; otherwise, <c>false</c>.</value>
        bool IsEnabled
        {
            // The only settable property in this contract.
            get; set;
        }

        /// <summary>
        ///     Gets a value indicating whether the select locations button is active.
        /// </summary>
        /// <value>
        ///     <c>true</c> if the select locations button is active, <c>false</c> otherwise.
        /// </value>
        bool IsSelectLocationsAvailable
        {
            // Read only, so only the implementing view model decides whether the locations button
            // is active.
            get;
        }

#endregion
    }
}
