/*
 * Carries the settings used to start a tunnel with the WireGuard partner protocol, such as the
 * config text, the service configuration, the credentials and the switches for kill switch, IP
 * leak prevention, local network blocking and logging.
 */
using System;
using System.Collections.ObjectModel;
using UnifiedSDK.Core.Model;
using UnifiedSDK.Core.Model.Enums;
using UnifiedSDK.Tunnel.Model.Tunnel;

namespace Foundation.Vpn.WireGuard;

internal class WireguardPartnerTunnelParameters : IStartWireguardTunnelParameters
{
    public string? Config { get; set; }
    public ServiceConfiguration ServiceConfiguration { get; set; }
    /// <summary>
    /// Starts as an empty instance, so it is not null unless a caller assigns null.
    /// </summary>
    public Credentials Credentials { get; set; } = new Credentials();
    public bool EnableKillSwitch { get; set; }
    public bool EnablePreventIpLeak { get; set; }
    public bool BlockLocalNetworks { get; set; }
    public bool RouteViaVpnEnabled { get; set; }
    public bool EnableLogging { get; set; }
    public string AccessToken { get; init; }
    public string? AdapterName { get; set; }
    public ReadOnlyCollection<Uri>? PersonalBridgeNodes { get; set; }

    /// <summary>
    /// The interface's Protocol is fixed to WireGuardPartner and has no setter.
    /// </summary>
    Protocol IStartTunnelParameters.Protocol => Protocol.WireGuardPartner;
}
