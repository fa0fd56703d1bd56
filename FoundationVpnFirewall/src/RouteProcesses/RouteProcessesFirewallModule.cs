using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Firewall.Modules;
using Foundation.Firewall.Rules;
using Foundation.Networking;
using Foundation.Vpn.Networking;
using NLog;

namespace Foundation.Vpn.Firewall.RouteProcesses;

/// <summary>
/// While traffic goes through the tunnel, binds the sockets of the listed processes to the
/// addresses of the tunnel adapter, so their traffic goes through the tunnel.
/// </summary>
[FirewallModuleEnabledWhen(FirewallModuleEnabledConditions.TrafficDiverted)]
internal sealed class RouteProcessesFirewallModule : FirewallModuleBase
{
    private static readonly ILogger Log = LogManager.GetCurrentClassLogger();

    private readonly IRouteProcessesFirewallModulePropertiesInternal _moduleProperties;
    private readonly INetworkStateAwareness _networkStateAwareness;
    private readonly INetworkAdapterInfoService _networkAdapterInfoService;
    private readonly INetworkInterfaceCatalog _networkInterfaceCatalog;

    public RouteProcessesFirewallModule(
        IRouteProcessesFirewallModulePropertiesInternal moduleProperties,
        INetworkStateAwareness networkStateAwareness,
        INetworkAdapterInfoService networkAdapterInfoService,
        INetworkInterfaceCatalog networkInterfaceCatalog)
    {
        _moduleProperties = Check.NotNull(moduleProperties, nameof(moduleProperties));
        _networkStateAwareness = Check.NotNull(networkStateAwareness, nameof(networkStateAwareness));
        _networkAdapterInfoService = Check.NotNull(networkAdapterInfoService, nameof(networkAdapterInfoService));
        _networkInterfaceCatalog = Check.NotNull(networkInterfaceCatalog, nameof(networkInterfaceCatalog));
    }

    public override FirewallModulePriority Priority => FirewallModulePriority.High;

    protected override void OnInitialize()
    {
        Log.Trace(nameof(OnInitialize));
        // Three events share one generic handler; T differs per event, and only the trace uses the
        // value.
        _moduleProperties.EnabledChanged += HandlePropertiesChanged;
        _moduleProperties.RouteProcessesChanged += HandlePropertiesChanged;
        _networkStateAwareness.IsTrafficDivertedChanged += HandlePropertiesChanged;
        // Adapter changes matter because the rules bind to the tunnel adapter's current addresses.
        _networkAdapterInfoService.InfoChanged += HandleAdapterInfoChanged;
        // Builds the rules once at start, since none of these events may fire until something
        // changes.
        UpdateBindingRules();
    }

    protected override void OnCleanup()
    {
        Log.Trace(nameof(OnCleanup));
        _networkAdapterInfoService.InfoChanged -= HandleAdapterInfoChanged;
        _networkStateAwareness.IsTrafficDivertedChanged -= HandlePropertiesChanged;
        _moduleProperties.RouteProcessesChanged -= HandlePropertiesChanged;
        _moduleProperties.EnabledChanged -= HandlePropertiesChanged;
    }

    /// <summary>
    /// Every change rebuilds the complete rule set, so the order of events does not matter.
    /// </summary>
    private void HandlePropertiesChanged<T>(object? sender, ValueEventArgs<T> e)
    {
        Log.Trace(CultureInfo.InvariantCulture, "Changed: {0}", e.Value);
        UpdateBindingRules();
    }

    private void HandleAdapterInfoChanged(object? sender, System.EventArgs e)
    {
        UpdateBindingRules();
    }

    private void UpdateBindingRules()
    {
        // ToArray fixes the rules to the state at this moment; a lazy sequence would be
        // re-evaluated whenever the context reads it.
        BindingRules = CreateBindingRules().ToArray();
        // The new rules take effect only when the context is told to update.
        Context.UpdateRules();
    }

    /// <summary>
    /// Nothing while traffic is not diverted, the module is off, or the tunnel adapter is not
    /// found; otherwise one rule per process and tunnel adapter address.
    /// </summary>
    private IEnumerable<BindingRule> CreateBindingRules()
    {
        // A tunnel index missing from the catalog yields no rules rather than an error, and the
        // next adapter change retries.
        if (!_networkStateAwareness.IsTrafficDiverted || !_moduleProperties.Enabled
            || !_networkInterfaceCatalog.TryGetNetworkInterface(_networkAdapterInfoService.TunnelAdapterInterfaceIndex, out var tunnelInterface))
        {
            return Enumerable.Empty<BindingRule>();
        }

        return ProcessBindingRules.Create(Context, tunnelInterface, _moduleProperties.RouteProcesses);
    }
}
