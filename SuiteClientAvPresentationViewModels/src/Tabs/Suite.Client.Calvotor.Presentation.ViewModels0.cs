/*
 * Shows the scan history as selectable items loaded from the threat history service, and lets the
 * user select all of them or delete the selected ones. Loading replaces the whole collection and
 * refills it from the service's response. Deletion sends the selected items back to the service as
 * threat item records and then reloads. A plain SelectAll flag set by the view is copied to every
 * item when the select-all command runs.
 */
using Foundation.Annotations;
using Foundation.Common.Extensions;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Client.Av;
using Suite.Client.Presentation.ViewModels.Menu;
using Suite.Common.Av;
using Suite.Common.Av.Communication;
using Suite.Common.Av.Communication.Queries;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Suite.Client.Av.Presentation.ViewModels.Tabs
{
    internal interface IScanHistoryViewModel : ITabItemViewModel
    {
    }

    /// <summary>
    /// Holds one history entry's fixed data plus a selection flag; IsSelected goes through
    /// SetProperty so the view is told when it changes, while the other values are set once in the
    /// constructor.
    /// </summary>
    internal sealed class ScanHistoryItemViewModel : ViewModel
    {
        private bool _isSelected;

        public ScanHistoryItemViewModel(string name, string path, DateTimeOffset scannerDate, ScanType scannerType)
        {
            Name = name;
            Path = path;
            ScannerDate = scannerDate;
            ScannerType = scannerType;
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public string Name { get; }
        public string Path { get; }
        public DateTimeOffset ScannerDate { get; }
        public ScanType ScannerType { get; }
    }

    internal sealed class ScanHistoryViewModel : ViewModel, IScanHistoryViewModel
    {
        private readonly IThreatHistoryService _threatHistoryService;
        private ObservableCollection<ScanHistoryItemViewModel> _scanHistoryItems;
        private readonly IPresentationCommand _clearHistoryCommand;
        private readonly IPresentationCommand _selectAllCommand;

        private bool _selectAll;

        public ScanHistoryViewModel(IThreatHistoryService threatHistoryService)
        {
            _threatHistoryService = Check.NotNull(threatHistoryService, nameof(threatHistoryService));
            // GetHistory runs synchronously up to its first await, so ScanHistoryItems is already
            // an empty collection rather than null when the constructor returns; the items arrive
            // later, as the service answers.
            GetHistory();
            _clearHistoryCommand = new DelegateCommand(ClearScanHistory);
            _selectAllCommand = new DelegateCommand(SelectAllScanHistory);
        }

        public IPresentationCommand ClearHistoryCommand => _clearHistoryCommand;
        public IPresentationCommand SelectAllCommand => _selectAllCommand;

        [Child]
        public ObservableCollection<ScanHistoryItemViewModel> ScanHistoryItems
        {
            get => _scanHistoryItems;
            set => SetProperty(ref _scanHistoryItems, value);
        }

        /// <summary>
        /// Unlike the other properties this raises no change notification; its value only takes
        /// effect when SelectAllCommand runs.
        /// </summary>
        public bool SelectAll 
        { 
            get => _selectAll; 
            set => _selectAll = value; 
        }

        public string Header => Suite.Client.Localization.Properties.Aura.Resources.ScanHistory_Title;

        private async void ClearScanHistory()
        {
            // The query is deferred and bound to the current collection: Any evaluates it, and the
            // service evaluates it again. With three items of which two are selected, two records
            // are sent; with none selected, the service is not called and nothing is reloaded.
            var toBeRemoved = ScanHistoryItems.Where(x => x.IsSelected).Select(x => new ThreatItemInfo(x.Name, x.Path, x.ScannerDate, x.ScannerType));
            if (toBeRemoved.Any())
            {
                try
                {
                    await _threatHistoryService.DeleteThreatHistoryAsync(toBeRemoved);
                    // Reloading replaces the collection with what the service now holds, instead
                    // of removing the deleted items locally.
                    await GetHistory();
                }
                catch (Exception)
                {
                    // A failed delete or reload leaves the history as currently shown.
                }
            }
        }

        private void SelectAllScanHistory()
        {
            if (!ScanHistoryItems.IsNullOrEmpty())
            {
                foreach (var item in ScanHistoryItems)
                {
                    item.IsSelected = SelectAll;
                }
            }
        }

        private async Task GetHistory()
        {
            // The empty collection is assigned before the query, so bound views switch to it at
            // once and then see each added item through the collection's own notifications.
            ScanHistoryItems = new ObservableCollection<ScanHistoryItemViewModel>();
            ThreatsHistoryResponse scanHistory = await _threatHistoryService.GetThreatHistoryAsync();

            foreach (var item in scanHistory.ThreatHistoryInfo)
            {
                ScanHistoryItems.Add(new ScanHistoryItemViewModel(item.Name, item.Path, item.ScannerDate, item.ScannerType));
            }
        }
    }
}
