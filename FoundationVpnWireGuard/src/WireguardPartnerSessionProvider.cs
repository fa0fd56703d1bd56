/*
 * Asks a backend for a WireGuard session on behalf of a partner configuration, stores the reply as
 * a server configuration and renders it as WireGuard configuration text. OnAuthenticateAsync must
 * succeed first: it fills _params and _serverConfig, which CreateConfig, OnUpdateAsync and
 * OnDisconnectAsync then read. Each successful connect or update sets StatusPollingInterval to
 * half the session TTL the backend returned. Dispose clears the stored state, so afterwards
 * ServerConfiguration falls back to Empty and CreateConfig throws.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Backend.UserApi.Parameters;
using UnifiedSDK.Tunnel;
using UnifiedSDK.Tunnel.Model.Exceptions;

namespace Foundation.Vpn.WireGuard;

internal class WireguardPartnerSessionProvider : WireguardSessionProviderBase
{
    /// <summary>
    /// Upper bound on how long a disconnect waits for the backend before returning.
    /// </summary>
    private static readonly TimeSpan DisconnectRequestTimeout = TimeSpan.FromSeconds(5d);
    private WireGuardPartnerConnectionConfiguration? _configuration;
    private WireguardSessionParams? _params;
    private WireGuardConfiguration? _serverConfig;
    private global::Backend.UserApi.Responses.WireguardConnectResponse? _wireguardConnectResponse;

    public WireguardPartnerSessionProvider(WireGuardPartnerConnectionConfiguration configuration)
    {
        _configuration = configuration;
    }

    /// <summary>
    /// Gives WireGuardConfiguration.Empty rather than null before authentication or after disposal.
    /// </summary>
    internal override WireGuardConfiguration ServerConfiguration => _serverConfig ?? WireGuardConfiguration.Empty;

    internal override string CreateConfig()
    {
        if (_serverConfig == null)
        {
            throw new NotInitializedException("Please authenticate firstly");
        }

        return string.Format(CultureInfo.InvariantCulture, @"[Interface]
PrivateKey = {0}
Address = {1}
DNS = {2}

[Peer]
PublicKey = {3}
AllowedIPs = 0.0.0.0/1, 128.0.0.0/1
Endpoint = {4}:{5}",
            _configuration.KeyPair.Private,
            _serverConfig.ClientIP,
            string.Join(",", _serverConfig.DnsAddresses),
            _serverConfig.PublicKey,
            _serverConfig.RemoteIP,
            _serverConfig.RemotePort);
    }

    /// <summary>
    /// Only the managed fields are cleared here; the base class handles the rest of disposal.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if(disposing)
        {
            _configuration = null;
            _params = null;
            _serverConfig = null;
        }

        base.Dispose(disposing);
    }

    protected override async Task OnAuthenticateAsync(CancellationToken cancellationToken)
    {
        // Only the public key is sent to the backend; the private key stays local and is used only
        // when CreateConfig builds the text.
        _wireguardConnectResponse = await UnifiedSDK.Tunnel.SdkProvider.BackendProvider.WireguardConnectAsync(
            new(_configuration.Domain,
                _configuration.AuthorizationJwtToken,
                _configuration.Prerequisites.Parameters?.NodeDiscoveryResult?.Username,
                _configuration.Prerequisites.Parameters?.NodeDiscoveryResult?.Password,
                _configuration.KeyPair.Public)).ConfigureAwait(false);

        // Throwing here leaves _params and _serverConfig as they were, so a failed first attempt
        // keeps CreateConfig throwing NotInitializedException.
        if (_wireguardConnectResponse == null)
        {
            throw new VpnException("Partner node connect agent failed");
        }
        _params = new WireguardSessionParams(_configuration.Domain,
            _configuration.AuthorizationJwtToken,
            _configuration.Prerequisites.Parameters?.NodeDiscoveryResult?.Username,
            _configuration.Prerequisites.Parameters?.NodeDiscoveryResult?.Password,
            _wireguardConnectResponse.SessionId);

        // Polling at half the TTL renews the session before it lapses; for example a TTL of 60
        // gives a 30 second interval.
        StatusPollingInterval = TimeSpan.FromSeconds(_wireguardConnectResponse.TTL / 2);

        _serverConfig = new WireGuardConfiguration()
        {
            ApiEndpoint = _configuration.Domain.Host,
            ClientIP = _wireguardConnectResponse.InternalIP,
            DnsAddresses = ["8.8.8.8","8.8.4.4"],
            RemoteIP = _wireguardConnectResponse.ConnectIP,
            RemotePort = _wireguardConnectResponse.ConnectPort,
            SessionId = _wireguardConnectResponse.SessionId,
            PublicKey = _wireguardConnectResponse.ServerPublicKey,
        };
    }

    protected override Task OnDisconnectAsync(CancellationToken cancellationToken)
    {
        return Task.Run(() =>
        {
            if (_params != null)
            {
                // Returns after whichever finishes first, so the wait is at most five seconds or
                // ends early on cancellation; Task.Run keeps this blocking wait off the caller's
                // thread.
                Task.WaitAny(Task.Delay(DisconnectRequestTimeout, cancellationToken),
                    SdkProvider.BackendProvider.WireguardDisconnectAsync(_params));
            }
        });
    }

    protected override async Task OnUpdateAsync()
    {
        // Does nothing before authentication, since no session id exists yet.
        if (_params != null)
        {
            var response = await UnifiedSDK.Tunnel.SdkProvider.BackendProvider.WireguardUpdateAsync(_params).ConfigureAwait(false);
            if (response != null)
            {
                StatusPollingInterval = TimeSpan.FromSeconds(response.TTL / 2);
            }
            else
            {
                throw new VpnException("Update WireGuard failed");
            }
        }
    }
}
