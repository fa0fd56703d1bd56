/*
 * Keeps the SDK's route-via-VPN process list in step with the module's configured processes.
 * Initialization subscribes to changes in the process list and in traffic diversion, then applies
 * the current list once. Every later event resends the full list. Cleanup removes both handlers in
 * the reverse order of subscription.
 */
using System.Collections.Generic;
using System.Globalization;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Firewall.Modules;
using Foundation.Vpn.Networking;
using NLog;
using UnifiedSDK.Tunnel;

namespace Foundation.Vpn.Firewall.RouteProcesses;

/// <summary>
/// Ties this module's enablement to the tunnel-connected condition.
/// </summary>
[FirewallModuleEnabledWhen(FirewallModuleEnabledConditions.TunnelConnected)]
internal sealed class UnifiedSdkRouteProcessesFirewallModule : FirewallModuleBase
{
    private static readonly ILogger Log = LogManager.GetCurrentClassLogger();

    private readonly INetworkStateAwareness _networkStateAwareness;

    private readonly IRouteProcessesFirewallModulePropertiesInternal _moduleProperties;

    public UnifiedSdkRouteProcessesFirewallModule(IRouteProcessesFirewallModulePropertiesInternal moduleProperties, INetworkStateAwareness networkStateAwareness)
    {
        _networkStateAwareness = Check.NotNull(networkStateAwareness, nameof(networkStateAwareness));
        _moduleProperties = Check.NotNull(moduleProperties, nameof(moduleProperties));
    }

    public override FirewallModulePriority Priority => FirewallModulePriority.UnifiedSdkSocks;

    private IRouteProcessesFirewallModulePropertiesInternal ModuleProperties => _moduleProperties;

    protected override void OnInitialize()
    {
        Log.Trace(nameof(OnInitialize));
        ModuleProperties.RouteProcessesChanged += HandleRouteProcessesChanged;
        _networkStateAwareness.IsTrafficDivertedChanged += OnIsTrafficDivertedChanged;
        // Subscribing before this first apply means a change that arrives between the two steps
        // still triggers a resend, and this call covers the list that was set before
        // initialization.
        ApplySettings();
    }

    protected override void OnCleanup()
    {
        Log.Trace(nameof(OnCleanup));
        _networkStateAwareness.IsTrafficDivertedChanged -= OnIsTrafficDivertedChanged;
        ModuleProperties.RouteProcessesChanged -= HandleRouteProcessesChanged;
    }

    private void ApplySettings()
    {
        // Sends the whole current collection rather than a difference, so calls with unchanged
        // input resend the same list.
        SdkProvider.Firewall.RouteViaVpnProcesses.UpdateProcesses(ModuleProperties.RouteProcesses);
    }

    private void OnIsTrafficDivertedChanged(object? sender, ValueEventArgs<bool> e)
    {
        Log.Trace(nameof(OnIsTrafficDivertedChanged));
        // The diverted flag in e is ignored; a diversion change only resends the same configured
        // list.
        ApplySettings();
    }

    private void HandleRouteProcessesChanged(object? sender, ValueEventArgs<IReadOnlyCollection<string>> e)
    {
        Log.Trace(CultureInfo.InvariantCulture, "{0}.{1} triggered: {2}", nameof(ModuleProperties), nameof(ModuleProperties.RouteProcessesChanged), e.Value);
        ApplySettings();
    }
}
