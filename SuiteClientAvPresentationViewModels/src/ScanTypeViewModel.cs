using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Common.Collections;
using Foundation.Sdk.Presentation.Composition;
using Foundation.Sdk.Presentation.Dialogs;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Av.Presentation.Workflows.Scan;
using Suite.Client.Presentation.Workflows;
using Suite.Common.Av;

namespace Suite.Client.Av.Presentation.ViewModels
{
    /// <summary>
    /// Represents the view model for the scan type page.
    /// </summary>
    internal sealed class ScanTypeViewModel : ViewModel, IScanTypeViewModel
    {
        private readonly IScanSettings scanSettings;
        private readonly ISystemDialogFactory systemDialogFactory;
        private readonly IWorkflowDataAcceptor workflowDataAcceptor;
        /// <summary>
        /// Holds the scan type that was active before the most recent change, so UpdateScanType can
        /// restore it.
        /// </summary>
        private OnDemandScanType scanType;

        private readonly IEnumerable<OnDemandScanType> scanTypes;
        private readonly IObservableReadOnlyCollection<ICustomScanLocationItemViewModel> customScanLocations;
        private readonly IPresentationCommand addCustomScanLocationCommand;
        private readonly IPresentationCommand backCommand;
        private readonly IPresentationCommand runScanCommand;

        public ScanTypeViewModel(IScanSettings scanSettings, ISystemDialogFactory systemDialogFactory, IWorkflowDataAcceptor workflowDataAcceptor)
        {
            Foundation.Annotations.Check.NotNull(scanSettings, nameof(scanSettings));
            Foundation.Annotations.Check.NotNull(systemDialogFactory, nameof(systemDialogFactory));
            Foundation.Annotations.Check.NotNull(workflowDataAcceptor, nameof(workflowDataAcceptor));

            this.scanSettings = scanSettings;
            this.systemDialogFactory = systemDialogFactory;
            this.workflowDataAcceptor = workflowDataAcceptor;
            // The type chosen before this page is remembered, so leaving Custom without folders
            // can return to it.
            this.scanType = scanSettings.ScanType;
            this.scanTypes = new[] { OnDemandScanType.Quick, OnDemandScanType.Full, OnDemandScanType.Custom };
            this.customScanLocations = scanSettings.CustomScanLocations.Select<string, ICustomScanLocationItemViewModel>(location => new CustomScanLocationItemViewModel(scanSettings, location), item => item.Cleanup());
            this.addCustomScanLocationCommand = new DelegateCommand(this.ExecuteAddCustomScanLocation);
            this.backCommand = new AsyncCommand(this.NavigateBackAsync);
            this.runScanCommand = new AsyncCommand(this.RunScanAsync);
        }

        /// <inheritdoc/>
        public IEnumerable<OnDemandScanType> ScanTypes => this.scanTypes;

        /// <inheritdoc />
        public OnDemandScanType ScanType
        {
            get => this.scanSettings.ScanType;
            set => this.SetScanType(value);
        }

        /// <inheritdoc/>
        public bool IsScanEnabled
        {
            get
            {
                // Non-custom scans can always run; a custom scan needs at least one folder.
                return this.ScanType != OnDemandScanType.Custom ||
                    this.scanSettings.CustomScanLocations.Count > 0;
            }
        }

        /// <inheritdoc/>
        [Child]
        public IObservableReadOnlyCollection<ICustomScanLocationItemViewModel> CustomScanLocations => this.customScanLocations;

        /// <inheritdoc/>
        public IPresentationCommand AddCustomScanLocationCommand => this.addCustomScanLocationCommand;

        /// <inheritdoc/>
        public IPresentationCommand BackCommand => this.backCommand;

        /// <inheritdoc/>
        public IPresentationCommand RunScanCommand => this.runScanCommand;

        /// <inheritdoc/>
        protected override void OnInitialize()
        {
            base.OnInitialize();
            // Adding or removing folders changes IsScanEnabled, so the view must be told on every
            // collection change.
            this.scanSettings.CustomScanLocations.CollectionChanged += this.OnCustomScanLocationsCollectionChanged;
        }

        /// <inheritdoc/>
        protected override void OnCleanup()
        {
            // Runs before teardown so that a Custom selection left without folders is replaced
            // while the view model is still live; the handler is detached only after base cleanup.
            this.UpdateScanType();
            base.OnCleanup();
            this.scanSettings.CustomScanLocations.CollectionChanged -= this.OnCustomScanLocationsCollectionChanged;
        }

        /// <summary>
        /// Handles the request to add a custom scan location.
        /// </summary>
        private void ExecuteAddCustomScanLocation()
        {
            this.AddCustomScanLocation();
        }

        /// <summary>
        /// Sets the scan type and updates the resulting local properties.
        /// </summary>
        /// <param name="value"><see cref="OnDemandScanType"/> value.</param>
        private void SetScanType(OnDemandScanType value)
        {
            // Re-selecting the current type raises no events and keeps the remembered previous
            // type unchanged.
            if (this.scanSettings.ScanType == value)
            {
                return;
            }

            this.RaisePropertySet(value);
            // The old value must be captured before the settings are overwritten, or the previous
            // type would be lost.
            this.scanType = this.scanSettings.ScanType;
            this.scanSettings.ScanType = value;

            this.RaisePropertyChanged(nameof(this.ScanType));
            // IsScanEnabled depends on ScanType, so both notifications are needed.
            this.RaisePropertyChanged(nameof(this.IsScanEnabled));
        }

        /// <summary>
        /// Presents the browse for folder dialog to allow the user to select a folder to add to the custom scan locations collection.
        /// </summary>
        private void AddCustomScanLocation()
        {
            var browseDialog = this.systemDialogFactory.CreateBrowseForFolder("BrowseForFolderViewModel_DialogDescription", Environment.GetFolderPath(Environment.SpecialFolder.Desktop), false);
            // A cancelled dialog adds nothing, and a path already in the list is skipped. Contains
            // on strings uses default equality, so paths differing only in letter case count as
            // distinct.
            if (browseDialog.ShowDialog() && !((IEnumerable<string>)this.scanSettings.CustomScanLocations).Contains(browseDialog.SelectedPath))
            {
                this.scanSettings.AddCustomScanLocation(browseDialog.SelectedPath);
            }
        }

        /// <summary>
        /// Confirms the scan type if required when navigating away.
        /// </summary>
        private void UpdateScanType()
        {
            // If custom scan enabled but no locations then ensure default scan type
            if (this.ScanType == OnDemandScanType.Custom &&
                ((IReadOnlyCollection<string>)this.scanSettings.CustomScanLocations).Count == 0)
            {
                // Example: Quick is switched to Custom and the page is left with no folders, so
                // the type reverts to Quick. If the remembered type is Custom as well,
                // ThreatsOnlyQuick is used instead.
                this.ScanType = this.scanType == OnDemandScanType.Custom ? OnDemandScanType.Quick : this.scanType;
            }
        }

        /// <summary>
        /// Raises the <see cref="IsScanEnabled"/> property changed event when the custom scan locations collection changes.
        /// </summary>
        private void OnCustomScanLocationsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.RaisePropertyChanged(nameof(IsScanEnabled));
        }

        /// <summary>
        /// Submits a workflow request to initiate the scan.
        /// </summary>
        /// <returns><see cref="Task"/>.</returns>
        private async Task RunScanAsync()
        {
            // Setting the StartScan action is what separates this request from the back request,
            // which submits the same data with no action.
            await this.workflowDataAcceptor.SubmitAsync(WorkflowData.From(this) with
            {
                Action = ScanWorkflowActions.StartScan,
            }).ConfigureAwait(true);
        }

        /// <summary>
        /// Submits a workflow request to navigate back.
        /// </summary>
        /// <returns><see cref="Task"/>.</returns>
        private async Task NavigateBackAsync()
        {
            await this.workflowDataAcceptor.SubmitAsync(WorkflowData.From(this));
        }

        [NonComposable]
        private sealed class CustomScanLocationItemViewModel : ViewModel, ICustomScanLocationItemViewModel
        {
            private readonly string name;
            private readonly IPresentationCommand deleteCommand;

            public CustomScanLocationItemViewModel(IScanSettings scanSettings, string location)
            {
                this.name = location;
                // The delete command captures the location string, so removal is by that exact
                // path.
                this.deleteCommand = new DelegateCommand(() => scanSettings.RemoveCustomScanLocation(location));
            }

            public string Name => this.name;

            public IPresentationCommand DeleteCommand => this.deleteCommand;
        }
    }
}
