/*
 * Backs a VPN details screen: every status property is computed on read from the current
 * connection state, network security, session info and IP location, and the subscriptions returned
 * by ProvideSubscriptions pair each of those sources with the properties that read them. Writing
 * IsEnabled is how the user connects or disconnects; the choice comes from the current connection
 * state, not from the written value. The history and locations commands hand navigation to the
 * workflow acceptor with this view model as the data source. Between OnInitialize and OnCleanup
 * the view model listens for feature changes so the locations option can appear or disappear.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Composition.Annotations;
using Foundation.Networking.Web;
using Foundation.Sdk.Features;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using Foundation.Vpn;
using JetBrains.Annotations;
using UsedImplicitlyAttribute = JetBrains.Annotations.UsedImplicitlyAttribute;
using Suite.Client.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels.Dialogs;
using Suite.Client.Presentation.Workflows;
using Suite.Client.Presentation.Workflows.Dashboard;
using Suite.Client.Vpn.Connection;
using Suite.Client.Vpn.Presentation.Workflows;
using Suite.Client.Vpn.Statistics;

namespace Suite.Client.Vpn.Presentation.ViewModels;

[UsedImplicitly]
internal sealed class VpnDetailsViewModel : ViewModel, IVpnDetailsViewModel
{
    private readonly IFeatureManager                  _featureManager;
    private readonly IConnectionService               _connectionService;
    private readonly ConnectionStateObservable        _connectionStateObservable;
    private readonly IDetailsDialogPresenter          _detailsDialogPresenter;
    private readonly UserIPInfoObservable             _ipInfoObservable;
    private readonly IActiveSessionInfoProvider       _activeSessionInfoProvider;
    private readonly IWorkflowDataAcceptor            _workflowDataAcceptor;
    private readonly INetworkDetailsViewModel         _mNetworkDetailsViewModel;
    /// <summary>
    /// The only non-readonly field; it is written only through the private setter of Footer.
    /// </summary>
    private          IFooterViewModel?                _mFooter;
    private readonly IVpnEducationInfoViewModel       _educationInfoViewModel;
    private readonly IHomeInfoService                 _homeInfoService;
    private readonly IPresentationCommand             _openHistoryCommand;
    private readonly IPresentationCommand             _openLocationsCommand;
    private readonly IPresentationCommand             _learnMoreCommand;

    /// <summary>
    /// Every one of the ten dependencies is null-checked before any is stored, so a missing one
    /// fails construction instead of failing later in a getter or command.
    /// </summary>
    public VpnDetailsViewModel(IConnectionService connectionService, ConnectionStateObservable connectionStateObservable, IActiveSessionInfoProvider activeSessionInfoProvider, UserIPInfoObservable ipInfoObservable,
                               IHomeInfoService homeInfoService, IDetailsDialogPresenter detailsDialogPresenter, INetworkDetailsViewModel networkDetailsViewModel, IWorkflowDataAcceptor workflowDataAcceptor,
                               IVpnEducationInfoViewModel educationInfoViewModel, IFeatureManager featureManager)
    {
        Check.NotNull(featureManager, nameof(featureManager));
        Check.NotNull(detailsDialogPresenter, nameof(detailsDialogPresenter));
        Check.NotNull(connectionService, nameof(connectionService));
        Check.NotNull(connectionStateObservable, nameof(connectionStateObservable));
        Check.NotNull(activeSessionInfoProvider, nameof(activeSessionInfoProvider));
        Check.NotNull(ipInfoObservable, nameof(ipInfoObservable));
        Check.NotNull(homeInfoService, nameof(homeInfoService));
        Check.NotNull(networkDetailsViewModel, nameof(networkDetailsViewModel));
        Check.NotNull(workflowDataAcceptor, nameof(workflowDataAcceptor));
        Check.NotNull(educationInfoViewModel, nameof(educationInfoViewModel));

        _connectionService          = connectionService;
        _connectionStateObservable  = connectionStateObservable;
        _activeSessionInfoProvider  = activeSessionInfoProvider;
        _ipInfoObservable           = ipInfoObservable;
        _detailsDialogPresenter     = detailsDialogPresenter;
        _workflowDataAcceptor       = workflowDataAcceptor;
        _featureManager             = featureManager;
        _homeInfoService            = homeInfoService;
        _mNetworkDetailsViewModel   = networkDetailsViewModel;
        _educationInfoViewModel = educationInfoViewModel;
        _openHistoryCommand         = new DelegateCommand(OnOpenHistory);
        _openLocationsCommand       = new DelegateCommand(OnOpenLocations);
        // The three commands are built once here and reused; the learn-more dialog passes null as
        // its last argument.
        _learnMoreCommand           = new DelegateCommand(() => _detailsDialogPresenter.ShowDialog(TrackingKeys.UsaSecureVpnDetails, Strings.UsaSecureVpnDetailsTitle, Strings.UsaSecureVpnDetailsContents, null));
    }

    public bool IsEnabled
    {
        // True for every state except Disconnected, so Connecting, Disconnecting and Cancelling
        // also show as enabled.
        get => ConnectionState != ConnectionState.Disconnected;
        set
        {
            // The written value is only reported as set; ToggleConnection decides what to do from
            // the current state.
            RaisePropertySet(value);
            ToggleConnection();
        }
    }

    public string ToolTip
    {
        // Each defined state maps to exactly one tooltip; a state outside these five throws.
        get => ConnectionState switch
        {
            ConnectionState.Connected                                        => ConnectionStatusMessages.ToolTipDisconnect,
            ConnectionState.Disconnected                                     => ConnectionStatusMessages.ToolTipConnect,
            ConnectionState.Connecting or ConnectionState.Disconnecting or ConnectionState.Cancelling => ConnectionStatusMessages.ToolTipBusy,
            _                                                                => throw new ArgumentOutOfRangeException()
        };
    }

    /// <summary>
    /// Covers the same three transitional states that the ToolTip switch maps to the busy tooltip.
    /// </summary>
    public bool IsBusy => ConnectionState == ConnectionState.Connecting || ConnectionState == ConnectionState.Disconnecting || ConnectionState == ConnectionState.Cancelling;

    [Child]
    public INetworkDetailsViewModel NetworkDetails => _mNetworkDetailsViewModel;

    [Child]
    [Externally]
    public IFooterViewModel? Footer
    {
        get => _mFooter;
        private set => _mFooter = value;
    }

    [Child]
    public IVpnEducationInfoViewModel EducationInfo => _educationInfoViewModel;

    /// <summary>
    /// Cancelling shares the disconnecting message; any undefined state throws, as in ToolTip.
    /// </summary>
    public string StatusMessage => ConnectionState switch
    {
        ConnectionState.Disconnected  => ConnectionStatusMessages.StatusDisconnected,
        ConnectionState.Connecting    => ConnectionStatusMessages.StatusConnecting,
        ConnectionState.Connected => ConnectionStatusMessages.StatusConnected,
        ConnectionState.Disconnecting or ConnectionState.Cancelling => ConnectionStatusMessages.StatusDisconnecting,
        _                                => throw new ArgumentOutOfRangeException()
    };

    /// <summary>
    /// Always empty, although it is still paired with the connection state in ProvideSubscriptions.
    /// </summary>
    public string SubStatusMessage => "";
    public IHomeInfoService HomeInfoService => _homeInfoService;

    protected override void OnInitialize()
    {
        // Must stay paired with the removal in OnCleanup, or the feature manager keeps a reference
        // to this view model.
        _featureManager.FeatureChanged += OnFeatureChanged;
    }

    protected override void OnCleanup()
    {
        _featureManager.FeatureChanged -= OnFeatureChanged;
    }

    private void OnFeatureChanged(object? sender, FeatureChangedEventArgs e)
    {
        // Raised for any feature change, whichever feature changed, because the availability check
        // itself is cheap.
        RaisePropertyChanged(nameof(IsSelectLocationsAvailable));
    }

    protected override IEnumerable<IDisposable> ProvideSubscriptions()
    {
        // IsSecureNetwork appears twice below because it reads both the network details and the
        // connection state.
        yield return Bind(() => NetworkDetails.IsSecure, () => IsSecureNetwork);
        // Eight properties read the connection state, so each is paired with it separately.
        yield return Bind(() => _connectionStateObservable.State, () => IsEnabled);
        yield return Bind(() => _connectionStateObservable.State, () => IsBusy);
        yield return Bind(() => _connectionStateObservable.State, () => ToolTip);
        yield return Bind(() => _connectionStateObservable.State, () => ConnectionState);
        yield return Bind(() => _connectionStateObservable.State, () => StatusMessage);
        yield return Bind(() => _connectionStateObservable.State, () => SubStatusMessage);
        yield return Bind(() => _connectionStateObservable.State, () => IsSecureNetwork);
        yield return Bind(() => _connectionStateObservable.State, () => IsEncrypted);
        yield return Bind(() => _activeSessionInfoProvider.SessionInfo, () => SessionDuration);
        yield return Bind(() => _ipInfoObservable.IPInformation, () => Location);
    }

    /// <summary>
    /// For example, on an insecure network with state Connected this is true; on the same network
    /// with state Connecting it is false.
    /// </summary>
    public bool IsSecureNetwork => NetworkDetails.IsSecure || ConnectionState == ConnectionState.Connected;
    public bool IsEncrypted => ConnectionState == ConnectionState.Connected;
    public bool IsSelectLocationsAvailable => _featureManager.IsFeatureEnabled(VpnFeatures.SelectLocations);
    public string Location => _ipInfoObservable.Location;
    /// <summary>
    /// Zero whenever there is no active session info, so the view never gets null.
    /// </summary>
    public TimeSpan SessionDuration => _activeSessionInfoProvider.SessionInfo?.Duration ?? TimeSpan.Zero;
    public ConnectionState ConnectionState => _connectionStateObservable.State;
    public IPresentationCommand OpenHistoryCommand => _openHistoryCommand;
    public IPresentationCommand OpenLocationsCommand => _openLocationsCommand;

    public IPresentationCommand LearnMoreCommand => _learnMoreCommand;

    /// <summary>
    /// Connected and Connecting both lead to a disconnect, so toggling during a connect attempt
    /// cancels it; Disconnecting and Cancelling fall through and do nothing. The state is read once
    /// per branch test, before any await.
    /// </summary>
    private async void ToggleConnection()
    {
        if (ConnectionState == ConnectionState.Disconnected)
        {
            // Nothing runs after the await, so ConfigureAwait(false) does not change which thread
            // the rest of this method runs on.
            await _connectionService.ConnectAsync(VpnConnectionReason.UI).ConfigureAwait(false);
        }
        else if (ConnectionState == ConnectionState.Connected)
        {
            await _connectionService.DisconnectAsync(VpnConnectionReason.UI).ConfigureAwait(false);
        }
        else if (ConnectionState == ConnectionState.Connecting)
        {
            await _connectionService.DisconnectAsync(VpnConnectionReason.UI).ConfigureAwait(false);
        }
    }

    private void OnOpenHistory()
    {
        // The submit task is not awaited, so the command returns once submission starts. The
        // workflow data is built from this view model with only its Action replaced.
        _workflowDataAcceptor.SubmitAsync(WorkflowData.From(this) with {Action = VpnWorkflowActions.Network});
    }

    private void OnOpenLocations()
    {
        // Same pattern as OnOpenHistory, but with the locations action.
        _workflowDataAcceptor.SubmitAsync(WorkflowData.From(this) with {Action = VpnWorkflowActions.Locations});
    }
}
