using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Foundation.Common.Data;
using Foundation.Composition;
using Foundation.Composition.SimpleInjector;
using Foundation.Logging.NLog;
using Foundation.Rpc;
using Foundation.Rpc.Client;
using Foundation.Rpc.Client.Communication;
using Foundation.Rpc.Server;
using Foundation.Sdk;
using Foundation.Sdk.Composition;
using Suite.Client.Communication;
using Suite.Common;
using Suite.Common.Account;
using Suite.Common.Communication.Queries;
using Xunit;

namespace Program.Tests.Client
{
    /// <summary>
    /// Tests that set SUITE_RPC_PORT: one process, one port at a time.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public sealed class RpcCollection
    {
        public const string Name = "Rpc";
    }

    /// <summary>
    /// The service's end of the RPC channel without the service: an RPC host as the service
    /// composes it (RpcServerComponent on a free loopback port), whose one handler records every
    /// command and query the client sends and answers as the test says; the client's end is
    /// composed as the client composes it (its ClientCommunicationComponent and transport scans),
    /// so the client's classes talk to it through their own proxies.
    /// </summary>
    internal sealed class ServiceStandIn : IDisposable
    {
        private readonly ICompositionContainer _server;
        private readonly ICompositionContainer _client;
        private IWcfServiceHost? _host;

        public ServiceStandIn(params Type[] transportedTypes)
        {
            // Types the service's plugins would register, here the test's own.
            Array.ForEach(transportedTypes, KnownTypesHelper.RegisterType);
            Program.Tests.Rpc.TestTransportedTypes.Register();
            Environment.SetEnvironmentVariable("SUITE_RPC_PORT", LoopbackPort.Free().ToString());

            var product = new TestProduct(new Version(1, 0, 0));
            _server = Transports(new SimpleInjectorCompositor().Create("ServiceStandIn"))
                .AddComponent<NLogComponent>()
                .AddComponent<RpcCommonComponent>()
                .AddComponent<RpcServerComponent>()
                .AddComponent(registrar =>
                {
                    registrar.RegisterInstance<IProductInstance>(product);
                    registrar.RegisterInstance(this);
                    registrar.AppendToSingletonCollection<IQueryHandler, RecordingHandler>();
                    registrar.AppendToSingletonCollection<ICommandHandler, RecordingHandler>();
                })
                .Build();
            _host = _server.GetInstance<IServiceHostFactory>().CreateAsync().GetAwaiter().GetResult();

            _client = Transports(new SimpleInjectorCompositor().Create("Client"))
                .AddComponent<NLogComponent>()
                .AddComponent<RpcCommonComponent>()
                .AddComponent(new ClientCommunicationComponent())
                .AddComponent(registrar => registrar.RegisterInstance<IProductInstance>(product))
                .Build();

            // The client's first call, the auth state it asks for at start, opens the channel and
            // subscribes it to the callbacks.
            Service.RequestAsync<AuthStateResponse>(new AuthStateQuery()).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The client's service proxy.
        /// </summary>
        public IServiceManagement Service => _client.GetInstance<IServiceManagement>();

        public ICallbackObservable Callbacks => _client.GetInstance<ICallbackObservable>();

        public IServiceCommunication Communication => _client.GetInstance<IServiceCommunication>();

        public ICommandQueryHandlerComponentAvailability Availability => _client.GetInstance<ICommandQueryHandlerComponentAvailability>();

        /// <summary>
        /// The commands as the service received them.
        /// </summary>
        public List<Command> Executed { get; } = new List<Command>();

        /// <summary>
        /// Answers a query; an exception is the service's fault.
        /// </summary>
        public Func<Query, Response> Answer { get; set; } = query => query is AuthStateQuery
            ? new AuthStateResponse(AuthState.Unauthorized)
            : throw new InvalidOperationException("No answer for " + query.GetType().Name);

        /// <summary>
        /// What the service does on a command after it recorded it.
        /// </summary>
        public Action<Command> OnCommand { get; set; } = _ => { };

        public T[] ExecutedOf<T>()
            where T : Command
        {
            lock (Executed)
            {
                return Executed.OfType<T>().ToArray();
            }
        }

        /// <summary>
        /// Sends a callback to the client, as the service's callback channel does.
        /// </summary>
        public void Push(Callback callback) => _server.GetInstance<ICallbackChannel>().SendCallback(callback);

        /// <summary>
        /// Closes the host: the service is gone.
        /// </summary>
        public void Stop()
        {
            _host?.DisposeAsync().AsTask().GetAwaiter().GetResult();
            _host = null;
        }

        public void Dispose()
        {
            _client.Dispose();
            Stop();
            _server.Dispose();
        }

        /// <summary>
        /// The transport scans the client and the service make before their first message.
        /// </summary>
        private static ICompositionContainerBuilder Transports(ICompositionContainerBuilder builder)
        {
            foreach (var pattern in AssemblyPatterns.EnumerateTransportAssemblyPatterns())
            {
                builder = builder.AddComponent(ReflectionModule.All(pattern, "Transport"));
            }

            return builder;
        }

        private sealed class RecordingHandler : IQueryHandler, ICommandHandler
        {
            private readonly ServiceStandIn _standIn;

            public RecordingHandler(ServiceStandIn standIn)
            {
                _standIn = standIn;
            }

            public bool CanHandle(Query query) => true;

            public Task<Response> HandleAsync(Query query, ICallerIdentity callerIdentity) => Task.FromResult(_standIn.Answer(query));

            public bool CanHandle(Command command) => true;

            public Task HandleAsync(Command command, ICallerIdentity callerIdentity)
            {
                lock (_standIn.Executed)
                {
                    _standIn.Executed.Add(command);
                }

                _standIn.OnCommand(command);
                return Task.CompletedTask;
            }
        }
    }
}
