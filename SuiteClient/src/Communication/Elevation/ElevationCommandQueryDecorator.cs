namespace Suite.Client.Communication.Elevation
{
    using System;
    using System.Reflection;
    using System.Threading.Tasks;
    using Foundation.Annotations;
    using Foundation.Rpc;
    using Foundation.Rpc.Client;
    using Suite.Common.Communication;

    /// <summary>
    /// A command/query channel decorator to differentiate elevated commands from other commands.
    /// </summary>
    internal sealed class ElevationCommandQueryDecorator : IServiceManagement
    {
        /// <summary>
        /// Everything that isn't an elevated command, including queries and event subscriptions,
        /// goes through this channel.
        /// </summary>
        private readonly ICommandQueryChannel _realChannel;
        /// <summary>
        /// Used only for commands whose type carries the elevated attribute; queries never reach
        /// it.
        /// </summary>
        private readonly ICommandQueryChannel _elevationChannel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ElevationCommandQueryDecorator"/> class.
        /// </summary>
        /// <param name="serviceManagement">The service management channel.</param>
        /// <param name="elevationCommandQueryChannel">The elevation command/query channel.</param>
        public ElevationCommandQueryDecorator(
            IServiceManagement serviceManagement,
            ElevationCommandQueryChannel elevationCommandQueryChannel)
        {
            // Both channels are required because every call dereferences one of them without
            // further checks.
            Check.NotNull(serviceManagement, nameof(serviceManagement));
            Check.NotNull(elevationCommandQueryChannel, nameof(elevationCommandQueryChannel));

            _realChannel = serviceManagement;
            _elevationChannel = elevationCommandQueryChannel;
        }

        /// <summary>
        /// Registers to the events context and starts receiving events. This is a blocking call.
        /// </summary>
        public void SubscribeToEvents()
        {
            // Events have no elevated path, so the subscription always goes to the normal channel.
            _realChannel.SubscribeToEvents();
        }

        /// <summary>
        /// Cancels the event host's receiving loop and unsubscribes. This is a blocking call.
        /// </summary>
        public void UnsubscribeFromEvents()
        {
            _realChannel.UnsubscribeFromEvents();
        }

        /// <summary>
        /// Sends the query to the queue. This is a blocking call.
        /// </summary>
        /// <param name="query">The query data.</param>
        /// <returns>The response.</returns>
        public Response SendQuery(Query query)
        {
            // Queries are never elevated, so this forwards unchanged.
            return _realChannel.SendQuery(query);
        }

        /// <summary>
        /// Sends the query to the queue asynchronously.
        /// </summary>
        /// <param name="query">The query data.</param>
        /// <returns>A task representing the work that the method is executing.</returns>
        public Task<Response> SendQueryAsync(Query query)
        {
            return _realChannel.SendQueryAsync(query);
        }

        /// <summary>
        /// Sends the command to the queue. Processing is asynchronous on the receiving end. This is a blocking call.
        /// </summary>
        /// <param name="command">Command payload to be sent to the queue.</param>
        public void Execute(Command command)
        {
            // Routing is decided per command by its type's attribute, so marking a command type
            // elevated is all it takes to send it over the elevated channel.
            if (IsElevated(command))
            {
                _elevationChannel.Execute(command);
            }
            else
            {
                _realChannel.Execute(command);
            }
        }

        /// <summary>
        /// Sends the command to the queue asynchronously.
        /// </summary>
        /// <param name="command">The command data.</param>
        /// <returns>A task representing the work that the method is executing.</returns>
        public async Task ExecuteAsync(Command command)
        {
            // Same routing rule as the blocking Execute, so both paths stay in step when the
            // attribute check changes.
            if (IsElevated(command))
            {
                await _elevationChannel.ExecuteAsync(command).ConfigureAwait(continueOnCapturedContext: false);
            }
            else
            {
                await _realChannel.ExecuteAsync(command).ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        private static bool IsElevated(Command command)
        {
            // Only the command's own runtime type counts, since inherit is false; a subclass of an
            // elevated command without its own attribute goes through the normal channel.
            return Attribute.IsDefined(command.GetType(), typeof(ElevatedAttribute), false);
        }
    }
}
