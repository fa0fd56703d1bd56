/*
 * Presents the VPN location picker: it loads locations from the provider, sorts them, and marks
 * which one is selected and connected. It also keeps a recent-locations list and a prefix search
 * over the full list. Picking any item, or running the fastest command, submits that item's code
 * to the workflow data acceptor. Connection state events recompute the selection and connected
 * flags against the current Locations. Setting either Locations or SearchText re-runs the search,
 * so results always reflect the latest list and text.
 */
namespace Suite.Client.Vpn.Presentation.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Linq;
    using System.Threading.Tasks;
    using Foundation.Sdk.Presentation.ViewModels;
    using Foundation.Sdk.Presentation.ViewModels.Commands;
    using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
    using Suite.Client.Vpn.Locations;
    using Annotations = Foundation.Annotations;
    using Suite.Client.Vpn.Connection;
    using Foundation.Common.Extensions;
    using Suite.Client.Vpn.Presentation.Workflows;

    internal sealed class VpnLocationsViewModel : ViewModel, IVpnLocationsViewModel
    {
        private readonly ILocationsProvider locationsProvider;
        private readonly IWorkflowDataAcceptor workflowDataAcceptor;
        private readonly IConnectionStateInfo clientStateInfo;

        private IReadOnlyCollection<IVpnLocationItemViewModel> locations;
        private IReadOnlyCollection<IVpnLocationItemViewModel> recentLocations;
        private IReadOnlyCollection<IVpnLocationItemViewModel> searchResults;
        private IVpnLocationItemViewModel selectedLocation;
        private string searchText;
        private bool isConnected;
        private bool isSearchVisible;
        private bool isBusy;

        /// <summary>
        /// Runs the same submission as selecting the Fastest item, so buttons and list entries
        /// reach the workflow by one path.
        /// </summary>
        private readonly IPresentationCommand fastestCommand;
        /// <summary>
        /// Stands apart from the provider's list; matching on its code lets the selection and the
        /// recent list resolve to this single shared instance.
        /// </summary>
        private readonly IVpnLocationItemViewModel fastest;

        public VpnLocationsViewModel(
            ILocationsProvider locationsProvider,
            IWorkflowDataAcceptor workflowDataAcceptor,
            IConnectionStateInfo connectionStateInfo)
        {
            // Initialised before the null checks so FilterSearch never sees a null search string
            // even if a setter fires early.
            searchText = string.Empty;
            Annotations::Check.NotNull(locationsProvider, nameof(locationsProvider));
            Annotations::Check.NotNull(workflowDataAcceptor, nameof(workflowDataAcceptor));
            Annotations::Check.NotNull(connectionStateInfo, nameof(connectionStateInfo));
            this.locationsProvider = locationsProvider;
            this.workflowDataAcceptor = workflowDataAcceptor;
            this.clientStateInfo = connectionStateInfo;

            // Empty collections rather than null let the search and the connected-flag loops run
            // safely before the first fetch finishes.
            locations = Array.Empty<IVpnLocationItemViewModel>();
            recentLocations = Array.Empty<IVpnLocationItemViewModel>();
            searchResults = Array.Empty<IVpnLocationItemViewModel>();
            fastest = new VpnLocationItemViewModel(new Foundation.Vpn.VpnLocation(""), OnLocationSelected);
            fastestCommand = new DelegateCommand(() => this.workflowDataAcceptor.SubmitAsync(new VpnLocationData(Fastest.Code)));

        }

        public IPresentationCommand FastestCommand => this.fastestCommand;

        public bool IsBusy
        {
            get => this.isBusy;
            set => SetProperty(ref isBusy, value);
        }

        [Child]
        public IReadOnlyCollection<IVpnLocationItemViewModel> Locations
        {
            get => this.locations;
            // Re-filtering only when the reference actually changes keeps SearchResults built from
            // the newest list.
            set { if (SetProperty(ref locations, value)) { FilterSearch(); } }
        }

        public IReadOnlyCollection<IVpnLocationItemViewModel> RecentLocations
        {
            get => this.recentLocations;
            set => SetProperty(ref recentLocations, value);
        }

        public IReadOnlyCollection<IVpnLocationItemViewModel> SearchResults
        {
            get => this.searchResults;
            set => SetProperty(ref searchResults, value);
        }

        public IVpnLocationItemViewModel SelectedLocation
        {
            get => this.selectedLocation;
            set => SetProperty(ref selectedLocation, value);
        }

        public bool IsSearchVisible
        {
            get => this.isSearchVisible;
            set => SetProperty(ref this.isSearchVisible, value);
        }

        public string SearchText
        {
            get => this.searchText;
            set { if (SetProperty(ref searchText, value)) { FilterSearch(); } }
        }

        public bool IsConnected
        {
            get => this.isConnected;
            set => SetProperty(ref this.isConnected, value);
        }

        [Child]
        public IVpnLocationItemViewModel Fastest => fastest;

        /// <summary>
        /// Subscribes here and unsubscribes in OnCleanup, so the two must stay paired or the
        /// handler keeps this view model alive.
        /// </summary>
        protected override void OnInitialize()
        {
            this.clientStateInfo.StateChanged += OnConnectionStateChanged;
            IsConnected = clientStateInfo.State == Suite.Client.Vpn.Connection.ConnectionState.Connected;
            // Started without awaiting so initialisation returns at once while IsBusy shows the
            // load in progress.
            _ = FetchLocations();
        }

        protected override void OnCleanup() => this.clientStateInfo.StateChanged -= OnConnectionStateChanged;

        private void OnConnectionStateChanged(object sender, Foundation.Common.ValueEventArgs<ConnectionState> e)
        {
            IsConnected = e.Value == Suite.Client.Vpn.Connection.ConnectionState.Connected;
            // Re-derives the selection and flags from the already loaded Locations; nothing is
            // fetched again except the recent list.
            _ = UpdateLocationsPresentation(Locations);
        }

        /// <summary>
        /// Sets IsBusy for the whole load and clears it in finally, even when the provider call
        /// throws.
        /// </summary>
        private async Task FetchLocations()
        {
            IsBusy = true;
            try
            {
                var responseTask = locationsProvider.GetLocationsAsync().ConfigureAwait(false);
                var response = await responseTask;

                // Sorting by country and then by name puts, for example, two cities of one country
                // next to each other in alphabetical order.
                var filteredAndSortedList = response.Select(this.ConvertToViewModel).
                    OrderBy(x => x.CountryName).ThenBy(x => x.Name).ToReadOnlyCollection();

                // The new list is marked before it is published, so the view never shows it with
                // stale connected flags.
                var updateConnectedStateTask = UpdateLocationsPresentation(filteredAndSortedList).ConfigureAwait(false);
                await updateConnectedStateTask;

                // Assigning through the property also re-runs FilterSearch against the new list.
                Locations = filteredAndSortedList;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// The selection prefers Fastest when the provider's current code matches it; otherwise it
        /// takes the first list item with that code, or null if none matches.
        /// </summary>
        private async Task UpdateLocationsPresentation(IReadOnlyCollection<IVpnLocationItemViewModel> locations)
        {
            var currentLocation = locationsProvider.Location;
            var recentLocations = await locationsProvider.GetRecentLocationsAsync().ConfigureAwait(false);

            SelectedLocation = currentLocation == fastest.Code ? Fastest : locations.FirstOrDefault(x => x.Code == currentLocation);
            // ToList materialises the iterator once, so the lookups inside it are not repeated on
            // every enumeration.
            RecentLocations = GetMostRecentList(locations, recentLocations).ToList();

            UpdateVisibility(locations);
        }

        /// <summary>
        /// At most the item whose code equals the selected code gets IsConnected true, and only
        /// while connected; every other item, Fastest included, is reset to false.
        /// </summary>
        private void UpdateVisibility(IReadOnlyCollection<IVpnLocationItemViewModel> locations)
        {
            Fastest.IsConnected = this.IsConnected && Fastest.Code == this.SelectedLocation?.Code;

            foreach (var locationItem in locations)
            {
                locationItem.IsConnected = this.IsConnected && locationItem.Code == this.SelectedLocation?.Code;
            }
        }

        /// <summary>
        /// Keeps the provider's order, maps the fastest code to the Fastest item and skips codes
        /// missing from the list. For example, recent [A, fastest, Z] with Z unknown yields [A,
        /// Fastest].
        /// </summary>
        private IEnumerable<IVpnLocationItemViewModel> GetMostRecentList(IReadOnlyCollection<IVpnLocationItemViewModel> locations, IEnumerable<Foundation.Vpn.VpnLocation> recentLocations)
        {
            foreach (var recentLocation in recentLocations)
            {
                if (recentLocation.Code == Fastest.Code)
                {
                    yield return Fastest;
                    continue;
                }

                var locationViewModel = locations.FirstOrDefault(x => x.Code == recentLocation.Code);
                if (locationViewModel == null)
                {
                    continue;
                }

                yield return locationViewModel;
            }
        }

        private Task OnLocationSelected(VpnLocationItemViewModel item) => workflowDataAcceptor.SubmitAsync(new VpnLocationData(item.Code));

        /// <summary>
        /// Matches a prefix of either the city name or the country name, ignoring case under the
        /// current culture. For example, "ge" matches an item whose country is Germany. Null or
        /// empty text clears the results.
        /// </summary>
        private void FilterSearch()
        {
            if (!string.IsNullOrEmpty(SearchText))
            {
                SearchResults = Locations.Where(x => x.Name.StartsWith(SearchText, StringComparison.CurrentCultureIgnoreCase) ||
                x.CountryName.StartsWith(SearchText, StringComparison.CurrentCultureIgnoreCase)).ToList();
            }
            else
            {
                SearchResults = Array.Empty<IVpnLocationItemViewModel>();
            }
        }

        /// <summary>
        /// Every item gets OnLocationSelected as its callback, so selecting it submits its own
        /// code.
        /// </summary>
        private IVpnLocationItemViewModel ConvertToViewModel(Foundation.Vpn.VpnLocation location) => new VpnLocationItemViewModel(location, OnLocationSelected);
    }
}
