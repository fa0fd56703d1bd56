namespace Suite.Client.Communication.Elevation
{
    using System;
    using System.ServiceModel;
    using System.Threading.Tasks;
    using Foundation.Annotations;
    using Foundation.Rpc;
    using Foundation.Rpc.Client;

    /// <summary>
    /// The channel for commands marked elevated: each one goes over a channel of its own to the
    /// service, opened for that call and closed after it. The service runs such a command only for
    /// a caller with administrator rights and refuses it otherwise.
    /// </summary>
    internal sealed class ElevationCommandQueryChannel : ICommandQueryChannel
    {
        private readonly IChannelFactory _channelFactory;
        private readonly ICallbackChannel _callbackChannel;

        public ElevationCommandQueryChannel(IChannelFactory channelFactory, ICallbackChannel callbackChannel)
        {
            Check.NotNull(channelFactory, nameof(channelFactory));
            Check.NotNull(callbackChannel, nameof(callbackChannel));

            _channelFactory = channelFactory;
            _callbackChannel = callbackChannel;
        }

        /// <summary>
        /// Callbacks arrive over the client's established channel, so there is nothing to subscribe.
        /// </summary>
        public void SubscribeToEvents()
        {
        }

        public void UnsubscribeFromEvents()
        {
        }

        public Response SendQuery(Query query) => Call(channel => channel.SendQuery(query));

        public Task<Response> SendQueryAsync(Query query) => CallAsync(channel => channel.SendQueryAsync(query));

        public void Execute(Command command) => Call<object>(channel =>
        {
            channel.Execute(command);
            return null;
        });

        public Task ExecuteAsync(Command command) => CallAsync<object>(async channel =>
        {
            await channel.ExecuteAsync(command).ConfigureAwait(false);
            return null;
        });

        private T Call<T>(Func<ICommandQueryChannel, T> call)
        {
            var channel = _channelFactory.Create(_callbackChannel);
            var communicationObject = (ICommunicationObject)channel;
            try
            {
                communicationObject.Open();
                var result = call((ICommandQueryChannel)channel);
                communicationObject.Close();
                return result;
            }
            finally
            {
                communicationObject.Abort();
            }
        }

        private async Task<T> CallAsync<T>(Func<ICommandQueryChannel, Task<T>> call)
        {
            var channel = _channelFactory.Create(_callbackChannel);
            var communicationObject = (ICommunicationObject)channel;
            try
            {
                communicationObject.Open();
                var result = await call((ICommandQueryChannel)channel).ConfigureAwait(false);
                communicationObject.Close();
                return result;
            }
            finally
            {
                communicationObject.Abort();
            }
        }
    }
}
