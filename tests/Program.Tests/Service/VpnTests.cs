using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Rpc.Client;
using Foundation.Rpc.Client.Communication;
using Foundation.Sdk.Composition.Modularity;
using Microsoft.Extensions.Logging.Abstractions;
using Program.Tests.Client;
using Program.Tests.ClientPlugins;
using Suite.Client.Account;
using Suite.Client.Communication;
using Suite.Client.Vpn.Connection;
using Suite.Client.Vpn.Locations;
using Suite.Client.Vpn.Presentation.ViewModels;
using Suite.Client.Vpn.Presentation.Workflows;
using Suite.Common.Vpn.Communication.Callbacks;
using Suite.Common.Vpn.Communication.Commands;
using Suite.Common.Vpn.Communication.Queries;
using Xunit;

namespace Program.Tests.Service
{
    /// <summary>
    /// The VPN plugin's jobs, sent to the running service through the client's RPC classes; the
    /// service's VPN backend is the stand-in the fixture points it at.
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

        /// <summary>
        /// The client's locations page, as a paid account signed in through the client's auth
        /// state service sees it: the location chosen there connects over WireGuard through the
        /// VPN backend stand-in, and the client's connection service disconnects it; the public
        /// address is looked up again then. Before it is paid, the account's connect fails.
        /// </summary>
        [Fact]
        public async Task ChosenLocationConnectsOverWireGuardAndDisconnects()
        {
            var initialization = new InitializationRoutines();
            var invalidated = new CommunicationInvalidatedActions(_service.Client.GetInstance<ICommandQueryHandlerComponentAvailability>());
            using var auth = new AuthControlService(NullLogger<AuthControlService>.Instance, _service.Service, initialization,
                new PluginInitializationRoutines(), invalidated, new ChannelInvalidationRoutines(), _service.Callbacks);
            auth.Initialize();
            await initialization.WaitForInitializationAsync().ConfigureAwait(false);
            try
            {
                // While billing holds the account unpaid, the platform hands it no VPN login: its connect fails.
                await auth.SignInAsync(ServiceFixture.UnpaidEmail, ClientAccount.Secure(ServiceFixture.UnpaidPassword)).ConfigureAwait(false);
                var failed = _service.Callbacks.WaitForAsync<FailedToConnectCallback>(_ => true, TimeSpan.FromSeconds(60));
                await Assert.ThrowsAsync<ServiceFaultException>(() => _service.Service.ExecuteAsync(new VpnConnectCommand { Location = "DE", Reason = new Reason("Test", Reason.ReasonTrigger.User) })).ConfigureAwait(false);
                await failed.ConfigureAwait(false);
                await auth.SignOutAsync().ConfigureAwait(false);

                await _service.SetPaidAsync(ServiceFixture.UnpaidEmail, true).ConfigureAwait(false);
                await auth.SignInAsync(ServiceFixture.UnpaidEmail, ClientAccount.Secure(ServiceFixture.UnpaidPassword)).ConfigureAwait(false);
                await Wait.UntilAsync(() => auth.AuthState.Subscription.IsPremium).ConfigureAwait(false);

                // The public address the client's VPN pages show, as the service sends it.
                await _service.Callbacks.WaitForAsync<IPInformationCallback>(_ => true, TimeSpan.FromSeconds(30)).ConfigureAwait(false);

                using var locationsProvider = new LocationsProvider(_service.Service, _service.Callbacks);
                using var connection = new ConnectionService(_service.Service, _service.Client.GetInstance<IServiceCommunication>(), new ConnectionNotifyMediator(), new ConnectLocationResolver(locationsProvider), _service.Callbacks);
                var workflow = new VpnWorkflow(new RegionStandIn(), auth, new CallingThreadScheduler(), new VpnLocationDataAcceptor(connection, connection));
                await workflow.RunAsync().ConfigureAwait(false);
                var page = new VpnLocationsViewModel(locationsProvider, workflow, connection);
                page.Initialize();
                await Wait.UntilAsync(() => page.Locations.Count == 2).ConfigureAwait(false);

                page.Locations.Single(location => location.Code == "DE").ConnectCommand.Execute(null);

                await Wait.UntilAsync(() => connection.State == ConnectionState.Connected && page.IsConnected).ConfigureAwait(false);
                var lookedUp = _service.Callbacks.WaitForAsync<IPInformationCallback>(callback => IPAddress.Loopback.Equals(callback.IPInformation.Address), TimeSpan.FromSeconds(60));
                var disconnecting = DateTime.UtcNow.AddSeconds(-1);
                await connection.DisconnectAsync(new Reason("Test", Reason.ReasonTrigger.User)).ConfigureAwait(false);
                await Wait.UntilAsync(() => connection.State == ConnectionState.Disconnected && !page.IsConnected).ConfigureAwait(false);

                // The public address, looked up again at the disconnect, as the platform stand-in sees the service.
                await lookedUp.ConfigureAwait(false);

                // The completed session is saved in the service's VPN data folder under the sessions file's name.
                var sessionsFile = new FileInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Suite", "WriteRoot", "vpn", "sessions.dat"));
                await Wait.UntilAsync(() => { sessionsFile.Refresh(); return sessionsFile.Exists && sessionsFile.LastWriteTimeUtc >= disconnecting; }).ConfigureAwait(false);
            }
            finally
            {
                await _service.SetPaidAsync(ServiceFixture.UnpaidEmail, false).ConfigureAwait(false);
                await auth.SignOutAsync().ConfigureAwait(false);
                invalidated.Dispose();
            }
        }
    }
}
