using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;

namespace Program.Tests.Vpn
{
    /// <summary>
    /// The two backends the VPN talks to, as stand-ins on free loopback ports: the platform's
    /// configuration service (PlatformBackendUrl), whose sections point the partner API at the VPN
    /// backend and turn the unified WireGuard protocol on, and the VPN backend itself, with the
    /// account alice:secret and the locations de and us. Its WireGuard node API speaks http, which
    /// the WireGuardNodeScheme setting says.
    /// </summary>
    public sealed class VpnBackendFixture : IDisposable
    {
        public const string User = "alice";
        public const string Password = "secret";

        private readonly StandInServer _vpnBackend;
        private readonly StandInServer _platformBackend;

        public VpnBackendFixture()
        {
            VpnBackendUrl = new Uri("http://127.0.0.1:" + LoopbackPort.Free() + "/");
            PlatformBackendUrl = new Uri("http://127.0.0.1:" + LoopbackPort.Free() + "/");

            _vpnBackend = new StandInServer("VpnBackendServer.exe", "--port " + VpnBackendUrl.Port + " --user " + User + ":" + Password + " --location de --location us");
            _platformBackend = new StandInServer("PlatformBackendServer.exe", "--port " + PlatformBackendUrl.Port);

            using (var http = new HttpClient())
            {
                Put(http, "partner_api", "{\"domains\":[\"" + VpnBackendUrl + "\"]}");
                Put(http, "unified_protocols", "{\"wireguard\":true}");
            }

            Environment.SetEnvironmentVariable("PlatformBackendUrl", PlatformBackendUrl.ToString());
            Environment.SetEnvironmentVariable("WireGuardNodeScheme", Uri.UriSchemeHttp);
        }

        public Uri VpnBackendUrl { get; }

        public Uri PlatformBackendUrl { get; }

        public void Dispose()
        {
            _vpnBackend.Dispose();
            _platformBackend.Dispose();
        }

        private void Put(HttpClient http, string section, string value)
        {
            using var response = http.PutAsync(new Uri(PlatformBackendUrl, "test/sections/" + section), new StringContent(value)).GetAwaiter().GetResult();
            response.EnsureSuccessStatusCode();
        }
    }
}
