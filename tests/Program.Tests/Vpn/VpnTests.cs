using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Foundation.Backend.UnifiedSdk;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Common.Data.Persistence;
using Foundation.Common.Data.Persistence.Registry;
using Foundation.Common.Partner;
using Foundation.Common.Rpc.Authentication.Partner;
using Foundation.Common.Time;
using Foundation.Common.Web;
using Foundation.Composition;
using Foundation.Composition.SimpleInjector;
using Foundation.Firewall.Modules;
using Foundation.Networking.DomainName;
using Foundation.NetFilterSdk.Interop;
using Foundation.Sdk;
using Foundation.Sdk.Features;
using Foundation.Sdk.Features.Fluent;
using Foundation.Sdk.Features.Toggling;
using Foundation.Tracking;
using Foundation.UnifiedAuthentication.State;
using Foundation.Vpn;
using Foundation.Vpn.Commands;
using Foundation.Vpn.Firewall.KillSwitch;
using Foundation.Vpn.Service;
using UnifiedSDK.Tunnel;
using UnifiedSDK.Tunnel.Model.Exceptions;
using Xunit;
using ResponseResult = UnifiedSDK.Core.Model.Enums.ResponseResult;

namespace Program.Tests.Vpn
{
    /// <summary>
    /// The VPN as the service composes it from the Foundation components, over the backend
    /// stand-ins: the partner API's address comes from the configuration service, the session runs
    /// through the WireGuard partner protocol, and the firewall's rules reach the NetFilter driver
    /// stand-in. The test plays the host: it registers the values the VPN module registers and sets
    /// the user's wish to be connected, as the service's connection service does.
    /// </summary>
    public sealed class VpnTests : IClassFixture<VpnBackendFixture>, IDisposable
    {
        private static readonly Reason UserReason = new Reason("Test", Reason.ReasonTrigger.User);

        private readonly VpnBackendFixture _backends;
        private readonly ValueProviderCatalog _values = new ValueProviderCatalog();
        private readonly ICompositionContainer _container;

        public VpnTests(VpnBackendFixture backends)
        {
            _backends = backends;

            _values.Register<Bool>(ValueKeys.Connectivity.TrafficDiverted, Valuable.Create(Bool.False));
            _values.Register<Bool>("partnersdkApi-useCustomHttpClientHandler", Valuable.Create(Bool.False));
            _values.Register<string?>(CommonPartnerValues.ACCESS_TOKEN, Valuable.Create<string?>(null));
            _values.Register<string?>(UnifiedSDPartnerValues.ACCESS_TOKEN, Valuable.Create<string?>(null));
            _values.Register<Bool>(VpnOptionsProvider.KillSwitchValueId, Valuable.Create(Bool.True));
            _values.Register<Bool>(ValueIds.Vpn.Connected, Valuable.Create(Bool.False));

            // The components go in the order their container scope services must start: the
            // partner SDK is set up before the firewall modules that use it, and the NetFilter
            // driver is loaded before the firewall hands it rules.
            _container = new SimpleInjectorCompositor().Create("Vpn")
                .WithOptions(new CompositionContainerOptionsBuilder { ValidateOnBuild = false })
                .AddComponent(new Foundation.Logging.NLog.NLogComponent())
                .AddComponent(new TrackingComponent())
                .AddComponent(new FeaturesCoreComponent())
                .AddComponent(new Foundation.ServiceDiscovery.ServiceDiscoveryComponent())
                .AddComponent(new Foundation.Networking.NetworkingComponent())
                .AddComponent(new Foundation.Backend.BackendComponent())
                .AddComponent(new Foundation.Backend.PartnerBackendComponent())
                .AddComponent(new Foundation.UnifiedAuthentication.UnifiedAuthenticationComponent())
                .AddComponent(new UnifiedAuthenticationStateComponent())
                .AddComponent(new Foundation.Firewall.NetFilter.NetFilterSdkComponent())
                .AddComponent(new Foundation.Firewall.FirewallComponent())
                .AddComponent(new Foundation.Vpn.Firewall.VpnFirewallComponent(_values))
                .AddComponent(new VpnServiceComponent())
                .AddComponent(new Foundation.Vpn.WireGuard.WireGuardComponent())
                .AddComponent(CompositionComponent.Create(registrar =>
                {
                    registrar.RegisterInstance<IValueProviderCatalog>(_values);
                    registrar.RegisterInstance<IValueProviderRegistrar>(_values);
                    registrar.RegisterInstance<IDataContainer>(new MemoryDataContainer());
                    registrar.RegisterSingleton<IProductInstance, IStaticProductInfo, TestProductInstance>();
                    registrar.RegisterSingleton<Foundation.Common.Diagnostics.IComputerSystem, Foundation.Common.Diagnostics.ComputerSystem>();
                    registrar.RegisterSingleton<ICalendarTimeService, SystemCalendarTimeService>();
                    registrar.RegisterSingleton<IHttpChannelMessageHandlerFactory, HttpChannelMessageHandlerFactory>();
                    registrar.RegisterSingleton<IHttpChannelFactory, HttpChannelFactory>();
                    registrar.RegisterSingleton<IRegistryDataContainerFactory, RegistryDataContainerFactory>();
                    registrar.RegisterSingleton<IRegistryKeyFactory, RegistryKeyFactory>();
                    registrar.RegisterSingleton<IRegistryWatchPool, RegistryWatchPool>();
                    registrar.AppendToSingletonCollection<IFeatureToggleCatalog, UnifiedAuthenticationToggles>();
                    registrar.AppendToSingletonCollection<IFlushableEventTracker, KeptEvents>();
                }))
                .Build();
        }

        public void Dispose() => _container.Dispose();

        [Fact]
        public async Task LogsInListsTheLocationsConnectsWithWireGuardAndDisconnects()
        {
            await LogInAsync();

            var locations = await _container.GetInstance<IVpnLocationProvider>().GetLocationsAsync();
            Assert.Equal(new[] { "de", "us" }, locations.Select(location => location.Code));

            var state = _container.GetInstance<IVpnStateInfo>();
            await ConnectAsync("de");
            Assert.Equal(VpnState.Connected, state.State);
            Assert.NotEmpty(NFAPI.Rules);

            Wanted.Value = Bool.False;
            await _container.GetInstance<IVpnDisconnectCommand>().DisconnectAsync(UserReason);
            Assert.Equal(VpnState.Disconnected, state.State);
            Assert.Empty(NFAPI.Rules);
        }

        [Fact]
        public async Task TheKillSwitchBlocksTrafficWhenTheTunnelDropsUntilTheUserDisconnects()
        {
            await LogInAsync();
            _container.GetInstance<IKillSwitchFirewallModuleProperties>().Enabled = true;
            // The kill switch module of the classic firewall, the one that puts drop rules in force.
            var killSwitch = _container.GetAllInstances<IFirewallModule>().Single(module => module.GetType().Name == "KillSwitchFirewallModule");

            await ConnectAsync("us");
            Assert.Empty(killSwitch.FilteringRules);
            Assert.False(BlocksEverything());

            // The partner SDK's tunnel goes down without being asked to.
            await SdkProvider.TunnelProvider.StopTunnelAsync(true);
            Assert.Equal(VpnState.Disconnected, _container.GetInstance<IVpnStateInfo>().State);
            Assert.NotEmpty(killSwitch.FilteringRules);
            Assert.True(BlocksEverything());

            Wanted.Value = Bool.False;
            await _container.GetInstance<IVpnDisconnectCommand>().DisconnectAsync(UserReason);
            Assert.Empty(killSwitch.FilteringRules);
            Assert.False(BlocksEverything());
            Assert.False(SdkProvider.Firewall.Killswitch.IsEnabled);
        }

        [Fact]
        public async Task TheKillSwitchBlocksTrafficWhenItStartsWithTheBlockStillOn()
        {
            await WaitForPartnerApiAsync();
            // As after a restart that follows a broken connection: the kill switch is on and its
            // stored block is set when the module starts.
            _container.GetInstance<IKillSwitchFirewallModuleProperties>().Enabled = true;
            var killSwitch = _container.GetAllInstances<IFirewallModule>().Single(module => module.GetType().Name == "KillSwitchFirewallModule");
            killSwitch.Cleanup();
            Stored(SdkValueProvider.BlockFilterState).Value = Bool.True;

            killSwitch.Initialize(_container.GetInstance<IFirewallModuleContext>());
            Assert.NotEmpty(killSwitch.FilteringRules);
            Assert.True(BlocksEverything());
        }

        [Fact]
        public async Task AWrongPasswordIsRefused()
        {
            await WaitForPartnerApiAsync();

            var exception = await Assert.ThrowsAsync<BackendRequestException>(() => _container.GetInstance<IUnifiedSdkApiClient>()
                .LoginAsync(new PartnerAuthenticationParameters { AccessToken = VpnBackendFixture.User + ":wrong", AuthenticationMethod = PartnerAuthenticationMethod.OAuth }, null));
            Assert.Equal(ResponseResult.ERROR_CODE_ACCESS_DENIED, exception.Result);
        }

        /// <summary>
        /// The string form of a verify request, which a log shows, names the user but not the password.
        /// </summary>
        [Fact]
        public void AVerifyRequestPrintsTheUserButNotThePassword()
        {
            var text = new Backend.UserApi.Parameters.VerifyParams(VpnBackendFixture.User, VpnBackendFixture.Password).ToString();

            Assert.Equal("UserName=" + VpnBackendFixture.User, text);
        }

        /// <summary>
        /// The string form of a provided proxy server shows its headers but not the proxy's credential.
        /// </summary>
        [Fact]
        public void AProxyServerPrintsItsHeadersButNotTheProxyCredential()
        {
            var credential = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(VpnBackendFixture.User + ":" + VpnBackendFixture.Password));
            var text = new Backend.UserApi.Model.Provide.ProxyServer("10.0.0.1", null, "proxy.example.com", "443",
                new Backend.UserApi.Model.Provide.ProxyServerHeaders(credential, "proxy", "https")).ToString();

            Assert.Contains("Type=proxy", text);
            Assert.DoesNotContain(credential, text);
        }

        /// <summary>
        /// The domain firewall modules read the DNS replies: the address that follows a CNAME in a
        /// reply is one of its answers.
        /// </summary>
        [Fact]
        public async Task ADnsReplyGivesTheAddressThatFollowsACname()
        {
            await WaitForPartnerApiAsync();
            var cdn = DnsName("cdn.example.net");
            var reply = new byte[] { 0x12, 0x34, 0x81, 0x80, 0, 1, 0, 2, 0, 0, 0, 0 }
                .Concat(DnsName("www.example.com")).Concat(new byte[] { 0, 1, 0, 1 })
                // A CNAME (type 5) for the question's name (a pointer to offset 12), then cdn's A record.
                .Concat(new byte[] { 0xC0, 12, 0, 5, 0, 1, 0, 0, 0, 60, 0, (byte)cdn.Length }).Concat(cdn)
                .Concat(cdn).Concat(new byte[] { 0, 1, 0, 1, 0, 0, 0, 60, 0, 4, 93, 184, 216, 34 })
                .ToArray();

            var answer = Assert.Single(_container.GetInstance<IDnsPacketParser>().ParseResponse(reply).Answers);
            Assert.Equal(IPAddress.Parse("93.184.216.34"), answer.Address);
        }

        private static byte[] DnsName(string name) =>
            name.Split('.').SelectMany(label => new[] { (byte)label.Length }.Concat(Encoding.ASCII.GetBytes(label))).Concat(new byte[] { 0 }).ToArray();

        private IValuable<Bool> Wanted => Stored(ValueIds.Vpn.Connected);

        /// <summary>
        /// Logs in to the partner API with the stand-in account and keeps the token where the
        /// authentication state service keeps it. (The account backend's VPN sign-in token, which
        /// the program would log in with, has no stand-in.)
        /// </summary>
        private async Task LogInAsync()
        {
            await WaitForPartnerApiAsync();

            var login = await _container.GetInstance<IUnifiedSdkApiClient>()
                .LoginAsync(new PartnerAuthenticationParameters { AccessToken = VpnBackendFixture.User + ":" + VpnBackendFixture.Password, AuthenticationMethod = PartnerAuthenticationMethod.OAuth }, null);
            Assert.False(string.IsNullOrEmpty(login.AccessToken));

            _values.Get<string?>(CommonPartnerValues.ACCESS_TOKEN).TryGetValuable(out var token);
            token!.Value = login.AccessToken;
        }

        private async Task ConnectAsync(string location)
        {
            Wanted.Value = Bool.True;
            await _container.GetInstance<IVpnConnectCommand>().ConnectToAsync(VpnProtocol.WireGuard, location, UserReason);
        }

        /// <summary>
        /// The partner SDK is pointed at the partner API once the configuration service has told
        /// its address.
        /// </summary>
        private async Task WaitForPartnerApiAsync()
        {
            // This test's own configuration too: a load still running when the test ends would set the
            // static SDK up again under the next test, dropping its login.
            var configuration = _container.GetInstance<Foundation.Backend.UnifiedSdk.PartnerApiConfiguration.IPartnerApiClientConfiguration>();
            for (var i = 0; i < 200 && !(configuration.Domains.Count > 0 && SdkProvider.IsInitialized && SdkProvider.BackendProvider.BackendAddress == _backends.VpnBackendUrl); i++)
            {
                await Task.Delay(50);
            }

            Assert.Equal(_backends.VpnBackendUrl, SdkProvider.BackendProvider.BackendAddress);
        }

        private IValuable<Bool> Stored(string key)
        {
            _values.Get<Bool>(key).TryGetValuable(out var valuable);
            return valuable!;
        }

        /// <summary>
        /// A rule in the driver that blocks every protocol, address and process.
        /// </summary>
        private static bool BlocksEverything() =>
            NFAPI.Rules.Any(rule => rule.filteringFlag == (uint)Foundation.Firewall.Rules.FilteringFlags.Block && rule.protocol == 0 && rule.processId == 0
                                    && string.IsNullOrEmpty(rule.processName) && rule.remoteIpAddressMask.All(b => b == 0));

        private sealed class UnifiedAuthenticationToggles : IFeatureToggleCatalog
        {
            public IEnumerable<IFeatureToggle> GetFeatureToggles()
            {
                yield return FeatureToggle.Enable((FeatureKey)"UnifiedAuthentication").When(ConditionFactory.Always());
                yield return FeatureToggle.Enable((FeatureKey)"UnifiedAuthentication.PartnerProvideRequest").When(ConditionFactory.Always());
            }
        }

        /// <summary>
        /// Where the host sends tracking events: kept in memory.
        /// </summary>
        private sealed class KeptEvents : IFlushableEventTracker
        {
            public List<string> Names { get; } = new List<string>();

            public void Track(EventMetadata eventMetadata, IReadOnlyDictionary<string, object> payload)
            {
                lock (Names)
                {
                    Names.Add(eventMetadata.EventName);
                }
            }

            public Task FlushAsync() => Task.CompletedTask;
        }

        private sealed class TestProductInstance : IProductInstance
        {
            public string PrimaryCanonicalName => "ProgramTests";
            public string PartnerApiCarrierID => "program_tests";
            public string FullImageName => typeof(TestProductInstance).Assembly.Location;
            public string DisplayName => "Program Tests";
            public string ProductName => "ProgramTests";
            public string AlternativeCanonicalName => "programtests";
            public string Brand => "Program";
            public string AlternativeBrand => "Program";
            public Version Version => new Version(1, 0, 0, 0);
            public int Release => 0;
            public string PackageId => "tests";
            public IValueProvider<string> Channel => ValueProvider.Create("test");
            public IValueProvider<string> ServiceDiscoveryChannel => ValueProvider.Create("test");
            public IValueProvider<string> DeviceHash => ValueProvider.Create("program-tests-device");
            public bool IsTestBuild => true;
        }
    }
}
