using System;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using Foundation.Annotations;
using NLog;

namespace Foundation.Rpc.Server.Internal
{
	/// <summary>
	/// Represents a client-server communication channel used to transmit
	/// queries and commands arriving from a client to their appropriate
	/// query and command handler and responses to those queries and commands
	/// from such a handler to the client.
	/// </summary>
	/// <remarks>
	/// Concurrency mode of this service is <see cref="ConcurrencyMode.Multiple"/>,
	/// i.e. it allows concurrently handling of multiple client request. Although
	/// each client request is guaranteed to be processed on a same thread,
	/// thread-safety of all the related command and query handlers can't be
	/// guaranteed and should be managed by the rpc service composer
	/// (<see cref="IRpcServiceComposer"/> implementor).
	/// </remarks>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
	internal sealed class CommandQueryChannel : ICommandQueryChannel
	{
		#region - Fields -

		/// <summary>
		/// One logger is shared by all calls, since a single service instance serves every client.
		/// </summary>
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private readonly CallbackChannelBroadcaster _callbackChannelBroadcaster;
		private readonly ICommandHandlerCatalog _commandHandlerCatalog;
		private readonly IQueryHandlerCatalog _queryHandlerCatalog;

		#endregion


		#region - Ctors -

		/// <summary>
		/// Initializes a new instance of <see cref="CommandQueryChannel"/> class.
		/// </summary>
		/// 
		/// <param name="callbackBroadcaster">
		/// Broadcaster used to manage subscription to/from events from/to the client callback channel
		/// and broadcast those events to the client.
		/// </param>
		/// <param name="commandHandlerCatalog">Catalog providing command-handlers, which should be used.</param>
		/// <param name="queryHandlerCatalog">Catalog providing query-handlers, which should be used.</param>
		/// 
		/// <exception cref="ArgumentNullException">Either <paramref name="callbackBroadcaster"/>, <paramref name="queryHandlerCatalog"/> or <paramref name="commandHandlerCatalog"/> is <c>null</c>.</exception>
		public CommandQueryChannel(CallbackChannelBroadcaster callbackBroadcaster, ICommandHandlerCatalog commandHandlerCatalog, IQueryHandlerCatalog queryHandlerCatalog)
		{
			// Arguments are validated before any field is set, so a failed check leaves no
			// half-built instance subscribed to the broadcaster.
			Check.NotNull(callbackBroadcaster, nameof(callbackBroadcaster));
			Check.NotNull(commandHandlerCatalog, nameof(commandHandlerCatalog));
			Check.NotNull(queryHandlerCatalog, nameof(queryHandlerCatalog));

			_callbackChannelBroadcaster = callbackBroadcaster;
			_commandHandlerCatalog = commandHandlerCatalog;
			_queryHandlerCatalog = queryHandlerCatalog;

			// Failed pushes come back through this event, which is how dead client channels get
			// dropped from the broadcaster.
			_callbackChannelBroadcaster.BroadcastException += HandleBroadcastException;
		}

		#endregion


		#region - Methods: Public -

		/// <summary>
		///  Subscribes the client to the events provided service services.
		/// </summary>
		public void SubscribeToEvents()
		{
			// The callback channel belongs to the current call's operation context, so it must be
			// read on the request thread.
			var callback = OperationContext.Current.GetCallbackChannel<ICallbackChannel>();
			StartEventForwardingToClient(callback);
		}

		/// <summary>
		/// Unsubscribes the client from the events of provided services.
		/// </summary>
		public void UnsubscribeFromEvents()
		{
			var callback = OperationContext.Current.GetCallbackChannel<ICallbackChannel>();
			StopEventForwardingToClient(callback);
		}


		/// <summary>
		/// Processes query, searches for a query-handler capable to handling this query,
		/// asks the query-handler to process the query and returns query handling result.
		/// </summary>
		/// 
		/// <param name="query">Query to be processed.</param>
		/// 
		/// <returns>Query handling result.</returns>
		/// 
		/// <exception cref="FaultException">Error processing the query.</exception>
		public Response SendQuery(Query query)
		{
			// Blocks on the async path. The awaits inside use ConfigureAwait(false), so the
			// continuation does not wait for the blocked thread's context.
			return SendQueryAsync(query).GetAwaiter().GetResult();
		}
		/// <summary>
		/// Processes query, searches for a query-handler capable to handling this query,
		/// asks the query-handler to process the query and returns query handling result.
		/// </summary>
		/// 
		/// <param name="query">Query to be processed.</param>
		/// 
		/// <returns>Query handling result.</returns>
		/// 
		/// <exception cref="FaultException">Error processing the query.</exception>
		public async Task<Response> SendQueryAsync(Query query)
		{
			if (query == null)
				throw new FaultException(new FaultReason("Handling request with null query"));

			// The first handler in catalog order whose CanHandle returns true wins, so catalog
			// order decides between overlapping handlers.
			var queryHandler = _queryHandlerCatalog.QueryHandlers.FirstOrDefault(qh => qh.CanHandle(query));
			if (queryHandler == null)
				throw new FaultException(new FaultReason("No handler capable of handling queryions of type " + query.GetType().Name));

			try
			{
				// The caller identity is read before the first await, while
				// ServiceSecurityContext.Current still refers to this request.
				var identity = new CallerIdentity(ServiceSecurityContext.Current);
				return await queryHandler.HandleAsync(query, identity).ConfigureAwait(false);
			}
			catch (FaultException)
			{
				// Faults raised by a handler reach the client unchanged and are not logged here.
				throw;
			}
			catch (Exception ex)
			{
				Logger.Error(ex, CultureInfo.InvariantCulture, "Failed while {0}", "handling query");
				// Any other exception is logged and turned into a fault named after the query
				// type.
				throw FaultFactory.CreateFaultException(query.GetType().Name, ex);
			}
		}


		/// <summary>
		/// Processes command, searches for a command-handler capable to handling this command
		/// and asks the command-handler to process the command.
		/// </summary>
		/// 
		/// <param name="command">Command to be processed.</param>
		/// 
		/// <exception cref="FaultException">Error processing the command.</exception>
		public void Execute(Command command)
		{
			// Blocking wrapper, same as SendQuery.
			ExecuteAsync(command).GetAwaiter().GetResult();
		}
		/// <summary>
		/// Processes command, searches for a command-handler capable to handling this command
		/// and asks the command-handler to process the command.
		/// </summary>
		/// 
		/// <param name="command">Command to be processed.</param>
		/// 
		/// <exception cref="FaultException">Error processing the command.</exception>
		public async Task ExecuteAsync(Command command)
		{
			if (command == null)
				throw new FaultException(new FaultReason("Handling request with null command"));

			// As with queries, catalog order picks the handler when several accept the command.
			var commandHandler = _commandHandlerCatalog.CommandHandlers.FirstOrDefault(ch => ch.CanHandle(command));
			if (commandHandler == null)
				throw new FaultException(new FaultReason("No handler capable of handling commands of type " + command.GetType().Name));

			try
			{
				var identity = new CallerIdentity(ServiceSecurityContext.Current);
				await commandHandler.HandleAsync(command, identity).ConfigureAwait(false);
			}
			catch (FaultException)
			{
				throw;
			}
			catch (Exception ex)
			{
				// Only non-fault exceptions are logged and converted.
				Logger.Error(ex, CultureInfo.InvariantCulture, "Failed while {0}", "handling command");
				throw FaultFactory.CreateFaultException(command.GetType().Name, ex);
			}
		}

		#endregion


		#region - Methods: Private -

		private void HandleBroadcastException(object sender, BroadcastExceptionEventArgs e)
		{
			var exception = e.Exception;
			if (exception == null)
				return;

			// These mean the client channel is gone, so the target is removed quietly instead of
			// being logged as an error.
			if (exception is ChannelTerminatedException || exception is CommunicationObjectAbortedException || exception is ObjectDisposedException)
			{
				_callbackChannelBroadcaster.RemoveTarget(e.Source);
				return;
			}

			Logger.Error(e.Exception, "Broadcast error");
		}

		private void StartEventForwardingToClient(ICallbackChannel callback)
		{
			var callerIdentity = new CallerIdentity(ServiceSecurityContext.Current);
			// Faulted and Closing are hooked only when the target was newly added, so subscribing
			// twice does not attach the handlers twice.
			if (_callbackChannelBroadcaster.AddTarget(callback, callerIdentity))
			{
				var communicationObject = callback as ICommunicationObject;
				if (communicationObject != null)
				{
					communicationObject.Faulted += HandleFaulted;
					communicationObject.Closing += HandleClosing;
				}
			}
		}

		private void StopEventForwardingToClient(ICallbackChannel callback)
		{
			// Handlers are unhooked only when a target was actually removed, which pairs each
			// unhook with the hook made in StartEventForwardingToClient.
			if (_callbackChannelBroadcaster.RemoveTarget(callback))
			{
				var communicationObject = callback as ICommunicationObject;
				if (communicationObject != null)
				{
					communicationObject.Faulted -= HandleFaulted;
					communicationObject.Closing -= HandleClosing;
				}
			}
		}


		private void HandleClosing(object sender, EventArgs args)
		{
			Logger.Trace("Client disconnected");
			// The sender is the object hooked in StartEventForwardingToClient, so it is the same
			// callback channel.
			StopEventForwardingToClient((ICallbackChannel) sender);
		}

		private void HandleFaulted(object sender, EventArgs args)
		{
			Logger.Trace("Client disconnected");
			StopEventForwardingToClient((ICallbackChannel) sender);
		}

		#endregion
	}
}
