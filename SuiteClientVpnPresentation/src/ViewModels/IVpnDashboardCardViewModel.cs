using System.ComponentModel;

using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;

using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Vpn.Presentation.ViewModels
{
    /// <summary>
    ///     Provides the base contract for the view model that represents the dashboard card for 
    ///     the vpn service.
    /// </summary>
    /// <seealso cref="Suite.Client.Presentation.ViewModels.IDashboardCardViewModel" />
    public interface IVpnDashboardCardViewModel : IDashboardCardViewModel, ICleanableComponent, INotifyPropertyChanged, INotifyPropertySet
    {
        #region Properties

        /// <summary>
        ///     Gets the view model that represents the details for the network to which the VPN service is
        ///     connected.
        /// </summary>
        INetworkDetailsViewModel NetworkDetails
        {
            // Same network details contract that the details page exposes.
            get;
        }

        /// <summary>
        ///     Gets or sets a value indicating whether the protection is enabled.
        /// </summary>
        bool IsNetworkProtectionEnabled
        {
            // The only settable property here, so the card can switch protection on or off
            // directly.
            get;
            set;
        }

        /// <summary>
        ///     Gets the current connection status.
        /// </summary>
        /// <value>The connection status.</value>
        string ConnectionStatus
        {
            // A display string rather than a ConnectionState value, unlike the details page.
            get;
        }

        /// <summary>
        ///     Gets the current connection status description.
        /// </summary>
        /// <value>The connection status description.</value>
        string ConnectionStatusDescription
        {
            // Secondary text shown with ConnectionStatus.
            get;
        }

        /// <summary>
        ///     Gets the location.
        /// </summary>
        /// <value>The location.</value>
        string Location
        {
            // Location exposed to the card as text.
            get;
        }

        /// <summary>
        ///     Gets a value indicating whether this instance is busy.
        /// </summary>
        /// <value><c>true</c> if this instance is busy; otherwise, <c>false</c>.</value>
        bool IsBusy
        {
            // Read only; consumers observe it through property change notifications.
            get;
        }

        #endregion
    }
}
