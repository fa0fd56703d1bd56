using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Security.Principal;
using System.ServiceModel;
using System.Threading.Tasks;
using Foundation.Common.Data;
using Foundation.Common.Reactive;
using Foundation.Composition;
using Foundation.Composition.SimpleInjector;
using Foundation.Logging.NLog;
using Foundation.Rpc;
using Foundation.Rpc.Client;
using Foundation.Rpc.Server;
using Foundation.Sdk;
using Suite.Common;
using Xunit;

namespace Program.Tests.Rpc
{
    [DataContract]
    public sealed class EchoQuery : Query
    {
        [DataMember]
        public string Text { get; set; } = string.Empty;
    }

    [DataContract]
    public sealed class EchoResponse : Response
    {
        [DataMember]
        public string Text { get; set; } = string.Empty;

        [DataMember]
        public bool CallerIsAdmin { get; set; }
    }

    [DataContract]
    public sealed class PingCommand : Command
    {
        [DataMember]
        public string Text { get; set; } = string.Empty;

        [DataMember]
        public bool Fail { get; set; }
    }

    [DataContract]
    public sealed record PongCallback : Callback
    {
        [DataMember]
        public string Text { get; init; } = string.Empty;
    }

    /// <summary>
    /// The service side as a host composes it (RpcServerComponent, its ServiceHostFactory hosting
    /// the ICommandQueryChannel) with one registered handler, on a free loopback port given through
    /// SUITE_RPC_PORT, and the client side as the client composes it (RpcClientComponent: the
    /// ChannelFactory behind IServiceManagement and its interceptors).
    /// </summary>
    public sealed class RpcTests : IAsyncLifetime
    {
        private const string HandlerFailure = "the handler failed";

        private readonly TestProduct _product = new TestProduct(new Version(1, 0, 0));
        private ICompositionContainer? _server;
        private IWcfServiceHost? _host;
        private ICompositionContainer? _client;

        private ICompositionContainer Client => _client!;

        private IServiceManagement Service => Client.GetInstance<IServiceManagement>();

        /// <summary>
        /// Each side reads the port as its container is built. The client is composed once the host
        /// listens: composing it already asks the service for its handler components.
        /// </summary>
        public async Task InitializeAsync()
        {
            // Runs the static constructor of TestTransportedTypes. It has to come before any
            // channel opens, because WCF reads the known types only once per process.
            TestTransportedTypes.Register();
            // Both containers read SUITE_RPC_PORT while they are built, so the port is set before
            // either of them. It is process-wide, which is why the service collections run alone.
            Environment.SetEnvironmentVariable("SUITE_RPC_PORT", LoopbackPort.Free().ToString());

            _server = new SimpleInjectorCompositor().Create("Server")
                .AddComponent<NLogComponent>()
                .AddComponent<RpcCommonComponent>()
                .AddComponent<RpcServerComponent>()
                .AddComponent(registrar =>
                {
                    registrar.RegisterInstance<IProductInstance>(_product);
                    // One handler class serves both collections: CanHandle selects EchoQuery for
                    // queries and PingCommand for commands.
                    registrar.AppendToSingletonCollection<IQueryHandler, EchoHandler>();
                    registrar.AppendToSingletonCollection<ICommandHandler, EchoHandler>();
                })
                .Build();
            // The host has to listen before the client is built, because composing the client
            // already calls the service.
            _host = await _server.GetInstance<IServiceHostFactory>().CreateAsync().ConfigureAwait(false);
            _client = new SimpleInjectorCompositor().Create("Client")
                .AddComponent<NLogComponent>()
                .AddComponent<RpcCommonComponent>()
                .AddComponent<TestRpcClientComponent>()
                .AddComponent(registrar => registrar.RegisterInstance<IProductInstance>(_product))
                .Build();
        }

        public async Task DisposeAsync()
        {
            // Teardown runs in reverse: the client, then the host, then the server container the
            // host came from.
            _client?.Dispose();
            if (_host != null)
            {
                await _host.DisposeAsync().ConfigureAwait(false);
            }

            _server?.Dispose();
        }

        [Fact]
        public async Task CommandAndQueryReachTheHandlerAndItsCallbackReachesTheClient()
        {
            // The subscription is made before the command is sent, so a pong pushed during
            // ExecuteAsync is not missed.
            var pong = new TaskCompletionSource<PongCallback>();
            using var subscription = Client.GetInstance<ICallbackObservable>().GetObservable<PongCallback>()
                .Subscribe(callback => pong.TrySetResult(callback));

            var response = await Within(Service.RequestAsync<EchoResponse>(new EchoQuery { Text = "hello" })).ConfigureAwait(false);
            // The command completing does not mean the pong has arrived, so the pong task is
            // awaited on its own below.
            await Within(Service.ExecuteAsync(new PingCommand { Text = "ping" })).ConfigureAwait(false);

            Assert.Equal("hello!", response.Text);
            Assert.Equal("ping", (await Within(pong.Task).ConfigureAwait(false)).Text);
        }

        [Fact]
        public async Task FailingHandlerComesBackAsTheFaultOfFaultFactory()
        {
            // The handler's exception arrives wrapped: a ServiceFaultException holding the WCF
            // FaultException.
            var exception = await Assert.ThrowsAsync<ServiceFaultException>(() => Within(Service.ExecuteAsync(new PingCommand { Fail = true }))).ConfigureAwait(false);

            var fault = Assert.IsType<FaultException<GenericOperationFault>>(exception.InnerException);
            // The expected detail is built from the same exception shape, so this test pins the
            // service to FaultFactory's mapping.
            var expected = FaultFactory.CreateFaultException(nameof(PingCommand), EchoHandler.Failure()).Detail;
            Assert.Equal(expected.Operation, fault.Detail.Operation);
            Assert.Equal(expected.Message, fault.Detail.Message);
            // The message is the inner exception's ("the handler failed") and not the outer
            // "wrapped".
            Assert.Equal(HandlerFailure, fault.Detail.Message);
        }

        /// <summary>
        /// Off Windows the transport carries no identity: the caller on the loopback endpoint counts
        /// as the user the service runs as, so the admin check follows that user's role.
        /// </summary>
        [Fact]
        public async Task LoopbackCallerHasTheServiceUsersAdminRole()
        {
            var response = await Within(Service.RequestAsync<EchoResponse>(new EchoQuery())).ConfigureAwait(false);

            // The expected value is computed in the test process, which runs as the same user as
            // the in-process service.
            Assert.Equal(new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator), response.CallerIsAdmin);
        }

        /// <summary>
        /// A call that never completes fails the test instead of hanging it.
        /// </summary>
        private static async Task<T> Within<T>(Task<T> task)
        {
            // Only the timeout check happens here. By then the task has completed, so the second
            // await returns its result without waiting.
            await Within((Task)task).ConfigureAwait(false);
            return await task.ConfigureAwait(false);
        }

        private static async Task Within(Task task)
        {
            // Gives up after 30 seconds. The call itself keeps running after the timeout.
            if (await Task.WhenAny(task, Task.Delay(TimeSpan.FromSeconds(30))).ConfigureAwait(false) != task)
            {
                throw new TimeoutException("The call did not complete.");
            }

            // Rethrows the call's own exception if it failed.
            await task.ConfigureAwait(false);
        }

        /// <summary>
        /// Answers the echo query; the ping command pushes a pong to the subscribed clients, or
        /// fails when asked to.
        /// </summary>
        private sealed class EchoHandler : IQueryHandler, ICommandHandler
        {
            private readonly ICallbackChannel _callbacks;

            public EchoHandler(ICallbackChannel callbacks)
            {
                _callbacks = callbacks;
            }

            /// <summary>
            /// Static so the test can build the expected fault from the same exception: an
            /// InvalidOperationException wrapping an ArgumentException.
            /// </summary>
            public static Exception Failure() => new InvalidOperationException("wrapped", new ArgumentException(HandlerFailure));

            public bool CanHandle(Query query) => query is EchoQuery;

            public Task<Response> HandleAsync(Query query, ICallerIdentity callerIdentity)
            {
                // The cast relies on CanHandle having accepted only EchoQuery. The reply appends
                // "!", so "hello" becomes "hello!".
                return Task.FromResult<Response>(new EchoResponse { Text = ((EchoQuery)query).Text + "!", CallerIsAdmin = callerIdentity.IsAdmin() });
            }

            public bool CanHandle(Command command) => command is PingCommand;

            public Task HandleAsync(Command command, ICallerIdentity callerIdentity)
            {
                var ping = (PingCommand)command;
                if (ping.Fail)
                {
                    throw Failure();
                }

                // Goes to every client subscribed to callbacks, not only to the caller.
                _callbacks.SendCallback(new PongCallback { Text = ping.Text });
                return Task.CompletedTask;
            }
        }

        private sealed class TestRpcClientComponent : RpcClientComponent
        {
        }
    }
}
