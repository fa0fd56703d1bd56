using System.Threading.Tasks;
using Foundation.Rpc.Client;
using Suite.Common.Vpn.Communication.Commands;
using Suite.Common.Vpn.Communication.Queries;
using Xunit;

namespace Program.Tests.Service
{
    /// <summary>
    /// The VPN plugin's jobs, sent to the running service through the client's RPC classes.
    /// </summary>
    [Collection(ServiceCollection.Name)]
    public sealed class VpnTests
    {
        private readonly ServiceFixture _service;

        public VpnTests(ServiceFixture service)
        {
            _service = service;
        }

        [Fact]
        public async Task SettingsUpdateIsWhatTheSettingsQueryGivesBack()
        {
            var before = (await _service.Service.RequestAsync<VpnSettingsResponse>(new VpnSettingsQuery()).ConfigureAwait(false)).SecureWirelessConnections;

            await _service.Service.ExecuteAsync(new UpdateVpnSettingsCommand { SecureWirelessConnections = !before }).ConfigureAwait(false);

            Assert.Equal(!before, (await _service.Service.RequestAsync<VpnSettingsResponse>(new VpnSettingsQuery()).ConfigureAwait(false)).SecureWirelessConnections);
            await _service.Service.ExecuteAsync(new UpdateVpnSettingsCommand { SecureWirelessConnections = before }).ConfigureAwait(false);
        }
    }
}
