using System.Collections.Generic;
using System.ComponentModel;

using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Client.Vpn.Presentation.ViewModels
{
    /// <summary>
    ///     Base contract for the view model that implements the locations view model for the IVpn service.
    /// </summary>
    public interface IVpnLocationsViewModel : IViewModel, ICleanableComponent, INotifyPropertyChanged, INotifyPropertySet
    {
#region Properties

        /// <summary>
        ///     Gets the locations.
        /// </summary>
        /// <value>The locations.</value>
        IReadOnlyCollection<IVpnLocationItemViewModel> Locations
        {
            // Full list of locations, read only to consumers.
            get;
        }

        /// <summary>
        ///     Gets the recent locations.
        /// </summary>
        /// <value>
        ///     The recent locations.
        /// </value>
        IReadOnlyCollection<IVpnLocationItemViewModel> RecentLocations
        {
            // Separate collection of recently used locations.
            get;
        }

        /// <summary>
        ///     Gets the search results.
        /// </summary>
        /// <value>The search results.</value>
        IReadOnlyCollection<IVpnLocationItemViewModel> SearchResults
        {
            // Kept apart from Locations, so searching never alters the full list.
            get;
        }

        /// <summary>
        ///     Gets the selected location.
        /// </summary>
        /// <value>The selected location.</value>
        IVpnLocationItemViewModel SelectedLocation
        {
            // Read only here; selection happens through each item's ConnectCommand.
            get;
        }

        /// <summary>
        ///     Gets the fastest location.
        /// </summary>
        /// <value>
        ///     The fastest location.
        /// </value>
        IVpnLocationItemViewModel Fastest
        {
            // Fastest location exposed as its own item, apart from the lists.
            get;
        }

        /// <summary>
        ///     Gets the search text.
        /// </summary>
        /// <value>The search text.</value>
        string SearchText
        {
            // Read only here, so this contract gives consumers no way to set it.
            get;
        }

        /// <summary>
        ///     Gets a value indicating whether this instance's  search is visible.
        /// </summary>
        /// <value><c>true</c> if this instance's search is visible; otherwise, <c>false</c>.</value>
        bool IsSearchVisible
        {
            // Whether the search is visible, kept apart from SearchText.
            get;
        }

        /// <summary>
        ///     Gets a value indicating whether this instance is connected.
        /// </summary>
        /// <value><c>true</c> if this instance is connected; otherwise, <c>false</c>.</value>
        bool IsConnected
        {
            // Connection flag for the whole screen, next to IsConnected on each item.
            get;
        }

        /// <summary>
        ///     Gets a value whether the ViewModel is busy or not.
        /// </summary>
        /// <value>The busy.</value>
        bool IsBusy
        {
            // Busy flag for the whole locations screen.
            get;
        }

#endregion
    }
}
