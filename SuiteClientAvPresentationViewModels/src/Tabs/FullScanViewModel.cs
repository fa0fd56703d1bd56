/*
 * Presents a full-scan tab with a selectable drive list, a shutdown-after-scan option and a
 * command that starts the scan. OnInitialize builds the drive list through the drive factory, and
 * it runs again whenever the USB events handler reports an attachment and after each change in
 * drive selection. Selection changes write the chosen drive letters into the shared scan settings
 * before that refresh. Starting a scan needs at least one selected drive; it then sets the scan
 * type to full and submits a start-scan workflow request built from this view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Common.Collections;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Av.Presentation.Workflows.Performance;
using Suite.Client.Presentation.Workflows;
using Suite.Common.Av;

namespace Suite.Client.Av.Presentation.ViewModels.Tabs;

internal sealed class FullScanViewModel : ViewModel, IFullScanViewModel
{
    private readonly Suite.Client.Presentation.ViewModels.Toasts.IMessageToastService _messageToastService;

    private readonly IWorkflowDataAcceptor _workflowDataAcceptor;

    private readonly IDriveInstanceViewModelsFactory _driveInstanceViewModelsFactory;

    private readonly IScanSettings _scanSettings;

    private readonly IUSBScanEventsHandler _usbAttachedEvent;

    /// <summary>
    /// Not readonly because each refresh replaces the whole list instead of editing it, so code
    /// holding the old instance will not see later drives.
    /// </summary>
    private ObservableList<IDriveInstanceViewModel> _driveInstanceViewModelsList =
        new ObservableList<IDriveInstanceViewModel>();

    /// <summary>
    /// Changed only by OnInitialize; it tags each refresh so a slower, older refresh can tell it
    /// has been superseded.
    /// </summary>
    private int _refreshVersion;

    private readonly IPresentationCommand _startScanCommand;

    private readonly IScanReportPreviewViewModel _scanReportPreviewViewModel;

    public FullScanViewModel(
        Suite.Client.Presentation.ViewModels.Toasts.IMessageToastService messageToastService,
        IWorkflowDataAcceptor workflowDataAcceptor,
        IDriveInstanceViewModelsFactory driveInstanceViewModelsFactory,
        IScanSettings scanSettings,
        IScanReportPreviewViewModelFactory scanReportPreviewViewModelFactory,
        IPerformanceWorkflow performanceWorkflow,
        IUSBScanEventsHandler usbAttachedEvent)
    {
        Foundation.Annotations.Check.NotNull(
            messageToastService,
            nameof(messageToastService));
        Foundation.Annotations.Check.NotNull(
            workflowDataAcceptor,
            nameof(workflowDataAcceptor));
        Foundation.Annotations.Check.NotNull(
            driveInstanceViewModelsFactory,
            nameof(driveInstanceViewModelsFactory));
        Foundation.Annotations.Check.NotNull(
            scanSettings,
            nameof(scanSettings));
        
        Foundation.Annotations.Check.NotNull(
            scanReportPreviewViewModelFactory,
            nameof(scanReportPreviewViewModelFactory));

        _usbAttachedEvent = usbAttachedEvent;
        _messageToastService = messageToastService;
        _workflowDataAcceptor = workflowDataAcceptor;

        _driveInstanceViewModelsFactory = driveInstanceViewModelsFactory;
        _scanSettings      = scanSettings;
        // Paired with OnCleanedUp, which removes this handler so the events handler stops keeping
        // this instance alive and stops starting refreshes after cleanup.
        _usbAttachedEvent.IsUsbAttached += OnIsUsbAttached;
        CleanedUp += OnCleanedUp;
        _scanReportPreviewViewModel = scanReportPreviewViewModelFactory.Create(performanceWorkflow);
        _startScanCommand           = new AsyncCommand(StartFullScanAsync);
    }

    public string Header => "Full scan";

    public bool ShutdownAfterScan
    {
        get => _scanSettings.ShutdownAfterScan;
        set
        {
            // The getter reads the setting directly, so the view model keeps no copy of this
            // value.
            RaisePropertySet(value);
            _scanSettings.ShutdownAfterScan = value;
        }
    }

    public IPresentationCommand StartScanCommand => _startScanCommand;

    [Child]
    public IObservableReadOnlyCollection<IDriveInstanceViewModel> DriveEntityList =>
        _driveInstanceViewModelsList;

    [Child]
    public IScanReportPreviewViewModel ScanReportPreviewViewModel =>
        _scanReportPreviewViewModel;

    protected override async void OnInitialize()
    {
        // Example: an attach event starts refresh A (version 1), then a selection change starts
        // refresh B (version 2). When A's await finishes, it reads 2, which is not 1, and returns,
        // so only B's drives are installed.
        var version = System.Threading.Interlocked.Increment(ref _refreshVersion);
        var driveInstances =
            await _driveInstanceViewModelsFactory.Create(OnDrivesSelected);
        if (version != System.Threading.Volatile.Read(ref _refreshVersion))
        {
            return;
        }

        // A fresh list is built and swapped in whole, then DriveEntityList is raised, so bindings
        // see one complete replacement rather than many item changes. The continuation resumes on
        // the caller's context, and a refresh overtaken by a later one is dropped.
        var driveList = new ObservableList<IDriveInstanceViewModel>();
        driveList.AddRange(driveInstances);
        _driveInstanceViewModelsList = driveList;
        RaisePropertyChanged(nameof(DriveEntityList));
    }

    private void OnIsUsbAttached(object sender, EventArgs e) => OnInitialize();

    private void OnDrivesSelected(object sender, EventArgs e)
    {
        // The selection is read from the current list before OnInitialize replaces it, so the
        // saved locations match what the user just saw.
        _scanSettings.SetFullScanLocations(_driveInstanceViewModelsList
            .Where(drive => drive.IsSelected).Select(drive => drive.DriveLetter).ToList());
        OnInitialize();
    }

    private async Task StartFullScanAsync()
    {
        // All returns true for an empty list, so when no drives are listed the toast is shown and
        // no scan starts.
        if (_driveInstanceViewModelsList.All(drive => !drive.IsSelected))
        {
            _messageToastService.Show(
                AvViewModelRes.REQUIRE_USER_TO_SELECT_DRIVE,
                true,
                AvViewModelRes.Errors);
            return;
        }

        _scanSettings.ScanType = OnDemandScanType.Full;
        // ConfigureAwait(false) is harmless here because nothing runs after the await.
        await _workflowDataAcceptor.SubmitAsync(WorkflowData.From(this) with {
            Action = Suite.Client.Av.Presentation.Workflows.Scan.ScanWorkflowActions.StartScan
        }).ConfigureAwait(false);
    }

    protected override IEnumerable<IDisposable> ProvideSubscriptions()
    {
        // Yielded as a disposable subscription, which leaves the base class responsible for ending
        // the binding.
        yield return this.Bind(
            () => _scanSettings.ShutdownAfterScan,
            () => ShutdownAfterScan);
    }

    private void OnCleanedUp(object sender, EventArgs e) =>
        _usbAttachedEvent.IsUsbAttached -= OnIsUsbAttached;
}
