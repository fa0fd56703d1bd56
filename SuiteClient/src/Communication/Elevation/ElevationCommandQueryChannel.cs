namespace Suite.Client.Communication.Elevation
{
    using System;
    using System.Net.Sockets;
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
        private readonly IRpcConfiguration _rpcConfiguration;

        public ElevationCommandQueryChannel(IChannelFactory channelFactory, ICallbackChannel callbackChannel, IRpcConfiguration rpcConfiguration)
        {
            Check.NotNull(channelFactory, nameof(channelFactory));
            Check.NotNull(callbackChannel, nameof(callbackChannel));
            Check.NotNull(rpcConfiguration, nameof(rpcConfiguration));

            _channelFactory = channelFactory;
            _callbackChannel = callbackChannel;
            _rpcConfiguration = rpcConfiguration;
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

        /// <summary>
        /// Mono's WCF client never completes the task of a task-based operation, so the async forms
        /// run the blocking ones on the thread pool.
        /// </summary>
        public Task<Response> SendQueryAsync(Query query) => Task.Run(() => SendQuery(query));

        public void Execute(Command command) => Call<object>(channel =>
        {
            channel.Execute(command);
            return null;
        });

        public Task ExecuteAsync(Command command) => Task.Run(() => Execute(command));

        /// <summary>
        /// Failures come out as the client's regular channel gives them
        /// (<see cref="CommunicationExceptions"/>); a socket failure, which Mono's client meets while
        /// it creates the channel, as a <see cref="ServiceUnavailableException"/>.
        /// </summary>
        private T Call<T>(Func<ICommandQueryChannel, T> call)
        {
            ICommunicationObject communicationObject = null;
            // Mono's channel aborts the factory that made it, and with it every channel of that
            // factory, the client's established one too: there each call gets a factory of its own.
            var monoFactory = IsMono
                ? new DuplexChannelFactory<ICommandQueryChannel>(new InstanceContext(_callbackChannel), _rpcConfiguration.DefaultBinding, _rpcConfiguration.DefaultEndpointAddress)
                : null;
            try
            {
                var channel = monoFactory != null ? monoFactory.CreateChannel() : _channelFactory.Create(_callbackChannel);
                communicationObject = (ICommunicationObject)channel;
                communicationObject.Open();
                var result = call((ICommandQueryChannel)channel);
                // Mono's service end never answers the close of a duplex session, so there the
                // channel is only aborted.
                if (!IsMono)
                {
                    communicationObject.Close();
                }

                return result;
            }
            catch (SocketException exception)
            {
                throw new ServiceUnavailableException(exception.Message, exception);
            }
            catch (Exception exception) when (CommunicationExceptions.TryTranslate(exception, out var translated))
            {
                throw translated;
            }
            finally
            {
                communicationObject?.Abort();
                monoFactory?.Abort();
            }
        }

        private static bool IsMono { get; } = Type.GetType("Mono.Runtime") != null;
    }
}
