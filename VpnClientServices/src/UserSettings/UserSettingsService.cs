/*
 * Holds the user's VPN preferences as Valuable objects created in a named section of an injected
 * data container, each with a default. The constructor picks the default protocol by processor
 * architecture, then creates every other setting. It subscribes to protocol changes so that the
 * kill switch is switched off whenever the protocol changes to one that IsKillSwitchEnabled
 * rejects.
 */
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Arm;
using Foundation.Common.Data;
using Foundation.Common.Data.Persistence;

namespace Vpn.Client.Services.UserSettings;

internal sealed class UserSettingsService : IUserSettingsServiceInternal, IUserSettingsService
{
    /// <summary>
    /// Empty arrays are the defaults for the four list settings, so nothing is excluded or routed
    /// until entries are stored.
    /// </summary>
    private static readonly ExcludedDomain[] DefaultExcludedDomainsList = [];
    private static readonly ExcludedProcess[] DefaultExcludedProcessesList = [];
    private static readonly RoutedDomain[] DefaultRoutedDomainsList = [];
    private static readonly RoutedProcess[] DefaultRoutedProcessesList = [];

    public UserSettingsService(IDataContainer dataContainer)
    {
        // A null container throws here, before any section is opened.
        Check.NotNull(dataContainer, nameof(dataContainer));

        // Every key below comes from nameof, so renaming a property changes the key under which
        // its value is stored in this section.
        var dataContainerInternal = dataContainer.Open(nameof(UserSettingsService));

        // ARM machines default the protocol to Ikev2, which IsKillSwitchEnabled rejects; other
        // machines default to Auto, which it accepts.
        if (ArmHelper.IsArmMachine())
        {
            Protocol = dataContainerInternal.CreateSecureValuable(nameof(Protocol),
                Vpn.Client.Settings.Constants.ProtocolEnumNames.Ikev2);

            KillSwitch = dataContainerInternal.CreateSecureValuable(nameof(KillSwitch), false);

            KillSwitchRestore = dataContainerInternal.CreateSecureValuable(nameof(KillSwitchRestore), false);
        }
        else
        {
            KillSwitch = dataContainerInternal.CreateSecureValuable(nameof(KillSwitch), false);

            KillSwitchRestore = dataContainerInternal.CreateSecureValuable(nameof(KillSwitchRestore), false);

            Protocol = dataContainerInternal.CreateSecureValuable(nameof(Protocol),
                Vpn.Client.Settings.Constants.ProtocolEnumNames.Auto);
        }

        // SettingsVersion starts at 0 when no value is stored yet.
        SettingsVersion = dataContainerInternal.CreateSecureValuable(nameof(SettingsVersion), 0);
        KillSwitch = dataContainerInternal.CreateSecureValuable(nameof(KillSwitch), false);
        KillSwitchRestore = dataContainerInternal.CreateSecureValuable(nameof(KillSwitchRestore), false);
        PreventIPLeaks = dataContainerInternal.CreateSecureValuable(nameof(PreventIPLeaks), true);
        PreventIPLeaksRestore = dataContainerInternal.CreateSecureValuable(nameof(PreventIPLeaksRestore), true);
        ReconnectAutomatically = dataContainerInternal.CreateSecureValuable(nameof(ReconnectAutomatically), true);

        AutoConnectOnStartup = dataContainerInternal.CreateSecureValuable(nameof(AutoConnectOnStartup), true);

        TurnOnForOtherNetworks =
            dataContainerInternal.CreateSecureValuable(nameof(TurnOnForOtherNetworks), false);
        TurnOnForSafeHotspots =
            dataContainerInternal.CreateSecureValuable(nameof(TurnOnForSafeHotspots), false);
        TurnOnForUnsafeHotspots =
            dataContainerInternal.CreateSecureValuable(nameof(TurnOnForUnsafeHotspots), false);

        ExcludeDomains = dataContainerInternal.CreateSecureValuable(nameof(ExcludeDomains), false);
        // List settings hold arrays of entries, so they use CreateDataContractValuable, while
        // scalar settings use CreateSecureValuable.
        ExcludedDomainsList = dataContainerInternal.CreateDataContractValuable(nameof(ExcludedDomainsList),
            DefaultExcludedDomainsList);
        ExcludedProcessesList = dataContainerInternal.CreateDataContractValuable(nameof(ExcludedProcessesList),
            DefaultExcludedProcessesList);

        RouteDomains = dataContainerInternal.CreateSecureValuable(nameof(RouteDomains), false);
        RoutedDomainsList =
            dataContainerInternal.CreateDataContractValuable(nameof(RoutedDomainsList), DefaultRoutedDomainsList);
        RoutedProcessesList = dataContainerInternal.CreateDataContractValuable(nameof(RoutedProcessesList),
            DefaultRoutedProcessesList);

        ConnectionRating = dataContainerInternal.CreateSecureValuable(nameof(ConnectionRating), true);

        RunOnWindowsLaunch = dataContainerInternal.CreateSecureValuable(nameof(RunOnWindowsLaunch), true);

        LocalNetworkProtection =
            dataContainerInternal.CreateSecureValuable(nameof(LocalNetworkProtection), false);

        // The handler reads KillSwitch, so it is attached only after KillSwitch has been created.
        Protocol.ValueChanged += OnProtocolValueChanged;
    }

    /// <summary>
    /// SettingsVersion is the only property with a setter; every other setting is assigned only in
    /// the constructor.
    /// </summary>
    public Valuable<int> SettingsVersion { get; set; }

    public Valuable<bool> KillSwitch { get; }
    public Valuable<bool> KillSwitchRestore { get; }
    public Valuable<bool> PreventIPLeaks { get; }
    public Valuable<bool> PreventIPLeaksRestore { get; }
    public Valuable<string> Protocol { get; }
    public Valuable<bool> ReconnectAutomatically { get; }
    public Valuable<bool> AutoConnectOnStartup { get; }
    public Valuable<bool> TurnOnForOtherNetworks { get; }
    public Valuable<bool> TurnOnForSafeHotspots { get; }
    public Valuable<bool> TurnOnForUnsafeHotspots { get; }
    public Valuable<bool> ExcludeDomains { get; }
    public Valuable<ExcludedDomain[]> ExcludedDomainsList { get; }
    public Valuable<ExcludedProcess[]> ExcludedProcessesList { get; }
    public Valuable<bool> RouteDomains { get; }
    public Valuable<RoutedDomain[]> RoutedDomainsList { get; }
    public Valuable<RoutedProcess[]> RoutedProcessesList { get; }
    public Valuable<bool> ConnectionRating { get; }
    public Valuable<bool> RunOnWindowsLaunch { get; }
    public Valuable<bool> LocalNetworkProtection { get; }

    /// <summary>
    /// True only for OpenVpn or Auto. For example, Ikev2 gives false, so the kill switch cannot
    /// stay on with that protocol.
    /// </summary>
    public bool IsKillSwitchEnabled
    {
        get
        {
            string protocolValue = Protocol.Value;

            return protocolValue == Vpn.Client.Settings.Constants.ProtocolEnumNames.OpenVpn ||
                   protocolValue == Vpn.Client.Settings.Constants.ProtocolEnumNames.Auto;
        }
    }

    /// <summary>
    /// The handler ignores the event arguments and reads Protocol.Value through
    /// IsKillSwitchEnabled, so it relies on the new value already being stored when the event
    /// fires. It only turns the kill switch off; switching back to OpenVpn does not turn it on
    /// again.
    /// </summary>
    private void OnProtocolValueChanged(object sender, Foundation.Common.ValueEventArgs<string> e)
    {
        if (KillSwitch.Value && !IsKillSwitchEnabled)
        {
            KillSwitch.Value = false;
        }
    }
}
