/*
 * Registers the RPC server's services: communication and transport components, the command/query
 * channel, a callback broadcaster, the handler and callback catalogs, and a handler that accepts
 * no message.
 */
using System;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Rpc.Server.Communication.Handlers.Commands;
using Foundation.Rpc.Server.Internal;

namespace Foundation.Rpc.Server
{
	/// <summary>
	/// Composition component that registers all services needed for RPC.
	/// </summary>
	public sealed class RpcServerComponent : ICompositionComponent
	{
		/// <summary>
		/// Register the component on the given context.
		/// </summary>
		/// <param name="registrar">The context to register the component on.</param>
		public void Register(ICompositionRegistrar registrar)
		{
			Check.NotNull(registrar, "registrar");
			registrar.AddComponent<Foundation.Rpc.Server.Communication.CommunicationComponent>();
			registrar.RegisterTransient<ICommandQueryChannel, CommandQueryChannel>(false);
			// CallbackChannelBroadcaster is registered once as a singleton under four service
			// types.
			registrar.RegisterSingleton(new Type[]
			{
				typeof(ICallbackChannel),
				typeof(ICallbackTargetChannel),
				typeof(CallbackChannelBroadcaster),
				typeof(IServiceClientCommunicationInfo)
			}, typeof(CallbackChannelBroadcaster), false);
			registrar.RegisterSingleton<IServiceHostFactory, ServiceHostFactory>(false);
			// NullMessageHandler's CanHandle methods return false and its HandleAsync methods
			// throw NotSupportedException, so it adds an entry to each handler collection that
			// accepts no message.
			registrar.AppendToSingletonCollection<IQueryHandler, NullMessageHandler>(false, true);
			registrar.AppendToSingletonCollection<ICommandHandler, NullMessageHandler>(false, true);
			registrar.AppendToSingletonCollection<ICommandHandler, InvalidateCallbackCommandHandler>(false, true);
			registrar.AddComponent<Foundation.Rpc.Communication.GeneralTransportComponent>();
			// One HandlerCatalog singleton serves both catalog interfaces, which
			// HandlerComponentInitializer registers handlers into.
			registrar.RegisterSingleton<ICommandHandlerCatalog, IQueryHandlerCatalog, HandlerCatalog>(false);
			registrar.AppendToSingletonCollection<ICallerIdentityRoleService, CallerIdentityRoleService>(false, true);
			// CommandQueryHandlersComponent's initializer consults this registry to skip component
			// names that are already registered.
			registrar.RegisterSingleton<CommandQueryComponentRegistry>(false);
			// CallbackCatalog is registered once as a singleton serving both ICallbackCatalog and
			// ICallbackRegistrar.
			registrar.RegisterSingleton<ICallbackCatalog, ICallbackRegistrar, CallbackCatalog>(false);
		}

		private sealed class NullMessageHandler : IQueryHandler, ICommandHandler
		{
			public bool CanHandle(Query query)
			{
				return false;
			}

			public System.Threading.Tasks.Task<Response> HandleAsync(Query query, ICallerIdentity? callerIdentity)
			{
				throw new NotSupportedException();
			}

			public bool CanHandle(Command query)
			{
				return false;
			}

			public System.Threading.Tasks.Task HandleAsync(Command command, ICallerIdentity? callerIdentity)
			{
				throw new NotSupportedException();
			}
		}
	}
}
