using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using AvEngineSetup;
using Foundation.Common.Data;
using Foundation.Common.Extensions;
using Foundation.Composition;
using Foundation.Composition.SimpleInjector;
using Foundation.Logging.NLog;
using Foundation.Rpc.Client;
using Foundation.Sdk;
using Foundation.Sdk.Composition;
using Suite.Client.Communication;
using Suite.Common;
using Suite.Common.Communication.Queries;
using Xunit;

namespace Program.Tests.Service
{
    /// <summary>
    /// The service as the README starts it (mono-service Suite.Service.exe), its RPC host on a free
    /// loopback port, its platform addresses pointed at the platform backend stand-in (whose sections
    /// point the VPN at the VPN backend stand-in), the engine's packages registered by the engine's
    /// setup stand-in, its temporary folder (TMPDIR) one of its own, and a client composed as the
    /// client composes its RPC classes.
    /// </summary>
    public sealed class ServiceFixture : IDisposable
    {
        public const string UnpaidEmail = "unpaid@example.com";
        public const string UnpaidPassword = "unpaid-password";
        private const string VpnUser = "alice";
        private const string VpnPassword = "secret";

        private readonly string _folder = AppDomain.CurrentDomain.BaseDirectory;
        private readonly string _lockFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".lock");
        private readonly StandInServer _backend;
        private readonly StandInServer _vpnBackend;
        private readonly int _rpcPort = LoopbackPort.Free();
        private Process _service;

        public ServiceFixture()
        {
            BackendUrl = new Uri(string.Format("http://127.0.0.1:{0}/", LoopbackPort.Free()));
            _backend = new StandInServer("PlatformBackendServer.exe", string.Format("--port {0} --user {1}:{2} --vpn-login {3}:{4}", BackendUrl.Port, UnpaidEmail, UnpaidPassword, VpnUser, VpnPassword));

            // The VPN backend, which the platform's sections point the partner API at, with the
            // unified WireGuard protocol on.
            var vpnBackendPort = LoopbackPort.Free();
            _vpnBackend = new StandInServer("VpnBackendServer.exe", string.Format("--port {0} --user {1}:{2} --location DE --location USNY", vpnBackendPort, VpnUser, VpnPassword));
            using (var http = new HttpClient())
            {
                http.PutAsync(new Uri(BackendUrl, "test/sections/partner_api"), new StringContent("{\"domains\":[\"http://127.0.0.1:" + vpnBackendPort + "/\"]}")).GetAwaiter().GetResult().EnsureSuccessStatusCode();
                http.PutAsync(new Uri(BackendUrl, "test/sections/unified_protocols"), new StringContent("{\"wireguard\":true}")).GetAwaiter().GetResult().EnsureSuccessStatusCode();
            }

            // The engine's and drivers' packages, as the product's installer leaves them.
            EngineSetup.Install();

            Directory.CreateDirectory(TempFolder);
            _service = StartService(_rpcPort.ToString());
            WaitForPort(_rpcPort);

            Program.Tests.Rpc.TestTransportedTypes.Register();
            // The client's composition: its communication component and its transport scans.
            Environment.SetEnvironmentVariable("SUITE_RPC_PORT", _rpcPort.ToString());
            Client = BuildClient();

            // The client's first call, as at its start, opens the channel and subscribes it to the callbacks.
            Service.RequestAsync<AuthStateResponse>(new AuthStateQuery()).GetAwaiter().GetResult();
        }

        public Uri BackendUrl { get; }

        /// <summary>
        /// The service's temporary folder, which its quick scan covers.
        /// </summary>
        public string TempFolder { get; } = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public ICompositionContainer Client { get; private set; }

        public IServiceManagement Service => Client.GetInstance<IServiceManagement>();

        public ICallbackObservable Callbacks => Client.GetInstance<ICallbackObservable>();

        public void Dispose()
        {
            Client.Dispose();
            Stop();
            _backend.Dispose();
            _vpnBackend.Dispose();

            File.Delete(_lockFile);
            Directory.Delete(TempFolder, true);
            EngineSetup.Uninstall();
        }

        /// <summary>
        /// Stops the service with SIGTERM, mono-service's stop (the service unloads its plugins and
        /// closes its host), and gives its exit code: 0 when everything unloaded.
        /// </summary>
        public int Stop()
        {
            if (!_service.HasExited)
            {
                using (var kill = Process.Start("kill", "-TERM " + _service.Id))
                {
                    kill.WaitForExit();
                }

                if (!_service.WaitForExit(60000))
                {
                    _service.Kill();
                    _service.WaitForExit();
                }
            }

            return _service.ExitCode;
        }

        /// <summary>
        /// Stops the service and starts it again on the same port and data, with a new client: under
        /// Mono the old client's channel never learns that the service ended.
        /// </summary>
        public void Restart()
        {
            Client.Dispose();
            Stop();
            _service = StartService(_rpcPort.ToString());
            WaitForPort(_rpcPort);
            Client = BuildClient();
        }

        /// <summary>
        /// Posts to the stand-in's own test route, the only way an account becomes paid.
        /// </summary>
        public async Task SetPaidAsync(string email, bool paid)
        {
            using var http = new HttpClient();
            var body = paid
                ? "{\"active\":true,\"expires\":" + DateTimeOffset.UtcNow.AddDays(30).ToUnixTimeSeconds() + "}"
                : "{\"active\":false}";
            using var response = await http.PostAsync(new Uri(BackendUrl, "test/users/" + email + "/subscription"), new StringContent(body)).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
        }

        private ICompositionContainer BuildClient()
        {
            var client = new SimpleInjectorCompositor().Create("Client")
                .AddComponent<NLogComponent>()
                .AddComponent<RpcCommonComponent>()
                .AddComponent(new ClientCommunicationComponent())
                // The RPC address carries the product's name and the version of the service's own assembly.
                .AddComponent(CompositionComponent.Create(registrar =>
                    registrar.RegisterInstance<IProductInstance>(new TestProduct(Assembly.LoadFrom(Path.Combine(_folder, "Suite.Service.exe")).GetProductVersionShort()))));
            foreach (var pattern in AssemblyPatterns.EnumerateTransportAssemblyPatterns())
            {
                client = client.AddComponent(ReflectionModule.All(pattern, "Transport"));
            }

            return client.Build();
        }

        private Process StartService(string rpcPort)
        {
            var startInfo = new ProcessStartInfo("mono", string.Format("/usr/lib/mono/4.5/mono-service.exe -l:{0} Suite.Service.exe", _lockFile))
            {
                WorkingDirectory = _folder,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            startInfo.EnvironmentVariables["SUITE_RPC_PORT"] = rpcPort;
            startInfo.EnvironmentVariables["TMPDIR"] = TempFolder;
            startInfo.EnvironmentVariables["PlatformBackendUrl"] = BackendUrl.AbsoluteUri;
            startInfo.EnvironmentVariables["WireGuardNodeScheme"] = Uri.UriSchemeHttp;

            var process = Process.Start(startInfo);
            process.OutputDataReceived += (_, _) => { };
            process.ErrorDataReceived += (_, _) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        private static void WaitForPort(int port)
        {
            var deadline = DateTime.UtcNow.AddSeconds(120);
            while (DateTime.UtcNow < deadline)
            {
                try
                {
                    using var client = new TcpClient();
                    client.Connect(IPAddress.Loopback, port);
                    return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(500);
                }
            }

            throw new TimeoutException("Nothing listens on port " + port);
        }
    }

    /// <summary>
    /// Alone: the fixture's client reads SUITE_RPC_PORT, which the client tests set too.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public sealed class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
        public const string Name = "Service";
    }

    /// <summary>
    /// A service of its own for the test that stops it; collections run one at a time.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public sealed class ServiceStopCollection : ICollectionFixture<ServiceFixture>
    {
        public const string Name = "Service stop";
    }

    /// <summary>
    /// A service of its own for the test that restarts it.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public sealed class ServiceRestartCollection : ICollectionFixture<ServiceFixture>
    {
        public const string Name = "Service restart";
    }
}
