/*
 * Backs a settings page whose toggles take one of two paths. Connection rating, Windows startup
 * and always-on VPN are written straight to the user settings service. Prevent-IP-leak, kill
 * switch and local network protection are held in private fields: OnNavigatedTo loads them from
 * the settings and ApplyChanges writes them back. Setters for the held toggles can ask for
 * confirmation when route-via-VPN split tunneling is on, then record a UI event and call the base
 * CheckIsReconnectRequired, while this class supplies IsSelectionChanged to compare the held
 * values with the stored ones.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Foundation.Annotations;
using Foundation.Common.Arm;
using Foundation.Sdk;
using Prism.Commands;
using Prism.Regions;
using Ultra.Client.Executable.Properties;
using Ultra.Client.Executable.Views;
using Ultra.Client.Executable.Views.SplitTunneling;
using Vpn.Client.Interface.Common;
using Vpn.Client.Interface.Tracking;
using Vpn.Client.Services.Connection;
using Vpn.Client.Services.Dialogs;
using Vpn.Client.Services.UserSettings;

namespace Ultra.Client.Executable.ViewModels;

internal sealed class SettingsViewModel : SettingsViewModelBase
{
    private readonly IUserSettingsService _userSettingsService;

    private readonly IProductInstance _productInstance;

    private readonly IConfirmationDialogService _confirmationDialogService;

    /// <summary>
    /// _preventIPLeaks, _killSwitch and _localNetProtection hold values that are not yet applied,
    /// so they can differ from the stored settings until ApplyChanges runs.
    /// </summary>
    private bool _preventIPLeaks;

    private bool _killSwitch;

    /// <summary>
    /// Set to true only after the user confirms that turning on the kill switch disables
    /// route-via-VPN. IsSelectionChanged returns it when the other held values match the stored
    /// ones. Both SetKillSwitchAsync and OnNavigatedTo clear it.
    /// </summary>
    private bool _killSwitchPermissionGranted;

    private bool _localNetProtection;

    private bool _killSwitchEnabled;

    /// <summary>
    /// Each read builds a new DelegateCommand, and the command parameter is the tracking
    /// description of the clicked control.
    /// </summary>
    public ICommand VpnProtocolCommand => new DelegateCommand<UIEventDescription>(ExecuteVpnProtocolCommand);

    public ICommand SplitTunnelingCommand => new DelegateCommand<UIEventDescription>(ExecuteSplitTunnelingCommand);

    public ICommand VpnSpecialFeaturesCommand => new DelegateCommand<UIEventDescription>(ExecuteVpnSpecialFeaturesCommand);

    public bool PreventIPLeak
    {
        get
        {
            return _preventIPLeaks;
        }
        set
        {
            // The async void call returns before any dialog closes. If the user declines, the
            // field keeps its old value and the raised PreventIPLeak change makes the binding read
            // the old value back.
            SetPreventIPLeakAsync(value);
        }
    }

    public bool ConnectionRating
    {
        get
        {
            return _userSettingsService.ConnectionRating.Value;
        }
        set
        {
            _userSettingsService.ConnectionRating.Value = value;
            TrackUIValueChangeEvent("MainPage_RateMyConnectionToggle", value);
        }
    }

    public bool RunOnWindowsLaunch
    {
        get
        {
            return _userSettingsService.RunOnWindowsLaunch.Value;
        }
        set
        {
            _userSettingsService.RunOnWindowsLaunch.Value = value;
            TrackUIValueChangeEvent("MainPage_StartUltraVPNWindowsStartup", value);
        }
    }

    public bool LocalNetworkProtection
    {
        get
        {
            return _localNetProtection;
        }
        set
        {
            SetLocalNetworkProtection(value);
        }
    }

    public bool KillSwitch
    {
        get
        {
            return _killSwitch;
        }
        set
        {
            SetKillSwitchAsync(value);
        }
    }

    /// <summary>
    /// Reads true only when both stored flags are true, so ReconnectAutomatically on with
    /// AutoConnectOnStartup off reads false. The setter writes both flags to the same value.
    /// </summary>
    public bool AlwaysOnVpn
    {
        get
        {
            if (_userSettingsService.ReconnectAutomatically.Value)
            {
                return _userSettingsService.AutoConnectOnStartup.Value;
            }
            return false;
        }
        set
        {
            _userSettingsService.ReconnectAutomatically.Value = value;
            _userSettingsService.AutoConnectOnStartup.Value = value;
            TrackUIValueChangeEvent("MainPage_AutomaticallyConnectToVPN", value);
        }
    }

    public bool KillSwitchEnabled
    {
        get
        {
            return _killSwitchEnabled;
        }
        set
        {
            _killSwitchEnabled = value;
        }
    }

    public bool IsArm => ArmHelper.IsArmMachine();

    public string SelectedProtocol => _userSettingsService.Protocol.Value;

    /// <summary>
    /// Recomputed on every read, so views only see a new count after
    /// RaisePropertyChanged("SplitTunnelingCount").
    /// </summary>
    public int SplitTunnelingCount => GetSplitTunnelingCount();

    public SettingsViewModel(IUserSettingsService userSettingsService, IProductInstance productInstance, IConfirmationDialogService confirmationDialogService, IReconnectService reconnectService)
        : base(reconnectService)
    {
        _userSettingsService = Check.NotNull(userSettingsService, "userSettingsService");
        _productInstance = Check.NotNull(productInstance, "productInstance");
        _confirmationDialogService = Check.NotNull(confirmationDialogService, "confirmationDialogService");
    }

    private void ExecuteVpnProtocolCommand(UIEventDescription d)
    {
        TrackUIClickEvent(d);
        NavigateTo<ProtocolsView>();
    }

    private void ExecuteSplitTunnelingCommand(UIEventDescription d)
    {
        TrackUIClickEvent(d);
        NavigateTo<SplitTunnelingView>();
    }

    private void ExecuteVpnSpecialFeaturesCommand(UIEventDescription d)
    {
        TrackUIClickEvent(d);
        NavigateTo<SpecialFeaturesView>();
    }

    private async void SetPreventIPLeakAsync(bool value)
    {
        // The dialog appears only when turning the toggle on while RouteDomains is set. Turning it
        // off, or turning it on with no routing, applies the change at once.
        if (!value || !_userSettingsService.RouteDomains.Value || await _confirmationDialogService.ShowConfirmationDialog(Resources.Settings_PreventIPleak, string.Format(CultureInfo.InvariantCulture, LocalizedResources.AdvancedSetting_RouteViaVPN_Disable_Format, Resources.SplitTunnelingSelection_RouteViaVpn, Resources.Settings_PreventIPleak), "SplitTunneling", null, Resources.Dialog_Proceed))
        {
            _preventIPLeaks = value;
            TrackUIValueChangeEvent("MainPage_PreventIpLeaksToggle", value);
            // The routed count in GetSplitTunnelingCount depends on _preventIPLeaks, so the count
            // is refreshed here.
            RaisePropertyChanged("SplitTunnelingCount");
            CheckIsReconnectRequired();
        }
        RaisePropertyChanged("PreventIPLeak");
    }

    /// <summary>
    /// Applied at once with no dialog, because ApplyChanges clears both split tunneling modes when
    /// this is on.
    /// </summary>
    private void SetLocalNetworkProtection(bool value)
    {
        _localNetProtection = value;
        TrackUIValueChangeEvent("MainPage_LocalNetworkProtectionToggle", value);
        RaisePropertyChanged("SplitTunnelingCount");
        CheckIsReconnectRequired();
        RaisePropertyChanged("LocalNetworkProtection");
    }

    protected override void ApplyChanges()
    {
        _userSettingsService.PreventIPLeaks.Value = _preventIPLeaks;
        _userSettingsService.KillSwitch.Value = _killSwitch;
        // Turning on prevent-IP-leak or the kill switch turns off route-via-VPN, which is what
        // both confirmation dialogs warn about.
        if (_preventIPLeaks || _killSwitch)
        {
            _userSettingsService.RouteDomains.Value = false;
        }
        _userSettingsService.LocalNetworkProtection.Value = _localNetProtection;
        if (_localNetProtection)
        {
            // RouteDomains can only still be true here if both _preventIPLeaks and _killSwitch are
            // false, because the block above clears it otherwise. In that case both are restored
            // from the *Restore settings, which overwrites the values just written.
            if (_userSettingsService.RouteDomains.Value)
            {
                _preventIPLeaks = _userSettingsService.PreventIPLeaksRestore.Value;
                _userSettingsService.PreventIPLeaks.Value = _preventIPLeaks;
                _killSwitch = _userSettingsService.KillSwitchRestore.Value;
                _userSettingsService.KillSwitch.Value = _killSwitch;
            }
            _userSettingsService.ExcludeDomains.Value = false;
            _userSettingsService.RouteDomains.Value = false;
        }
        // This runs after the stored settings change, so the comparison in IsSelectionChanged now
        // sees the written values.
        CheckIsReconnectRequired();
    }

    private async void SetKillSwitchAsync(bool value)
    {
        // Cleared on every attempt, so the flag only reflects the latest change to the kill
        // switch.
        _killSwitchPermissionGranted = false;
        // The first dialog appears whenever the kill switch is turned on. The second appears only
        // if route-via-VPN is also active. Turning it off skips both dialogs.
        if (value && !(await _confirmationDialogService.ShowConfirmationDialog(LocalizedResources.KillSwitchDialog_Title, string.Format(CultureInfo.InvariantCulture, LocalizedResources.KillSwitchDialog_Text, _productInstance.DisplayName), "ConfirmReconnect", null, null)))
        {
            return;
        }
        if (value && _userSettingsService.RouteDomains.Value)
        {
            if (!(await _confirmationDialogService.ShowConfirmationDialog(LocalizedResources.KillSwitchDialog_Title, string.Format(CultureInfo.InvariantCulture, LocalizedResources.AdvancedSetting_RouteViaVPN_Disable_Format, Resources.SplitTunnelingSelection_RouteViaVpn, LocalizedResources.KillSwitchDialog_Title), "ConfirmReconnect", null, Resources.Dialog_Proceed)))
            {
                return;
            }
            _killSwitchPermissionGranted = true;
        }
        _killSwitch = value;
        TrackUIValueChangeEvent("MainPage_KillSwitch", value);
        RaisePropertyChanged("KillSwitch");
        CheckIsReconnectRequired();
    }

    private int GetSplitTunnelingCount()
    {
        // Local network protection hides all split tunneling entries. Exclude mode counts the
        // ticked excluded entries. Route mode counts the ticked routed entries unless
        // prevent-IP-leak is on. For example, two excluded domains and one excluded process give
        // 3.
        if (_localNetProtection)
        {
            return 0;
        }
        if (_userSettingsService.ExcludeDomains.Value)
        {
            return _userSettingsService.ExcludedDomainsList.Value.Count((ExcludedDomain x) => x.Excluded) + _userSettingsService.ExcludedProcessesList.Value.Count((ExcludedProcess x) => x.Excluded);
        }
        if (_userSettingsService.RouteDomains.Value && !_preventIPLeaks)
        {
            return _userSettingsService.RoutedDomainsList.Value.Count((RoutedDomain x) => x.Routed) + _userSettingsService.RoutedProcessesList.Value.Count((RoutedProcess x) => x.Routed);
        }
        return 0;
    }

    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        base.OnNavigatedTo(navigationContext);
        TrackUIViewEvent("SettingsPage");
        // Reloading from the settings drops any edits that were not applied.
        _preventIPLeaks = _userSettingsService.PreventIPLeaks.Value;
        _killSwitch = _userSettingsService.KillSwitch.Value;
        _localNetProtection = _userSettingsService.LocalNetworkProtection.Value;
        _killSwitchPermissionGranted = false;
        CheckIsReconnectRequired();
        RaisePropertyChanged("SelectedProtocol");
        RaisePropertyChanged("SplitTunnelingCount");
        RaisePropertyChanged("PreventIPLeak");
        RaisePropertyChanged("IsArm");
        RaisePropertyChanged("DimSplitTunnelling");
        // Refreshed from the service on each visit, so the kill switch availability is re-read
        // every time.
        KillSwitchEnabled = _userSettingsService.IsKillSwitchEnabled;
        RaisePropertyChanged("KillSwitchEnabled");
        RaisePropertyChanged("KillSwitch");
        RaisePropertyChanged("LocalNetworkProtection");
        // Set after CheckIsReconnectRequired so the page opens with no reconnect pending.
        IsReconnectRequired = false;
    }

    protected override void GoBack(UIEventDescription description)
    {
        TrackUIClickEvent(description);
        NavigateTo<MainView>();
    }

    private void TrackUIValueChangeEvent(string action, bool value)
    {
        UIEventDescription eventDescription = new UIEventDescription
        {
            Action = action,
            Notes = value.ToString().ToLowerInvariant(),
            Placement = "SettingsPage"
        };
        TrackUIClickEvent(eventDescription);
    }

    protected override bool IsSelectionChanged()
    {
        // A difference in prevent-IP-leak or local network protection counts as a change. When
        // both match the stored values, the result is the kill switch permission flag.
        if (_userSettingsService.PreventIPLeaks.Value == _preventIPLeaks && _userSettingsService.LocalNetworkProtection.Value == _localNetProtection)
        {
            return _killSwitchPermissionGranted;
        }
        return true;
    }
}
