using System;
using System.ServiceModel;
using Foundation.Annotations;
using NLog;

namespace Foundation.Rpc.Client.Internal
{
    /// <summary>
    /// Keeps one channel to the service. The first call opens it and subscribes the callback
    /// channel to the service's events (<see cref="Establish"/>); when the channel faults or
    /// closes, <see cref="Drop"/> is raised and the next call opens a new one.
    /// </summary>
    internal sealed class ServiceCommunication : IServiceCommunication, IServiceCommunicationInternal, IEstablishedChannelProvider, IDisposable
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly IChannelFactory _channelFactory;
        private readonly ICallbackChannel _callbackChannel;
        private readonly object _syncRoot;
        private IChannel? _channel;
        private bool _isDisposed;

        public ServiceCommunication(IChannelFactory channelFactory, ICallbackChannel callbackChannel)
        {
            Check.NotNull(channelFactory, nameof(channelFactory));
            Check.NotNull(callbackChannel, nameof(callbackChannel));

            _channelFactory = channelFactory;
            _callbackChannel = callbackChannel;
            _syncRoot = new object();
        }

        public event EventHandler? Establish;

        public event EventHandler<DropEventArgs>? Drop;

        public event EventHandler? Disposing;

        public bool IsEstablished
        {
            get
            {
                lock (_syncRoot)
                {
                    return _channel != null;
                }
            }
        }

        /// <exception cref="ServiceUnavailableException">The channel could not be opened.</exception>
        public IChannel GetChannel()
        {
            IChannel channel;

            // Opening under the lock makes concurrent first calls share one channel.
            lock (_syncRoot)
            {
                if (_isDisposed)
                {
                    throw new ObjectDisposedException(nameof(ServiceCommunication));
                }

                if (_channel != null)
                {
                    return _channel;
                }

                _channel = channel = Open();
            }

            Logger.Trace("Service communication established");

            Establish?.Invoke(this, EventArgs.Empty);

            return channel;
        }

        public void Dispose()
        {
            IChannel? channel;

            lock (_syncRoot)
            {
                if (_isDisposed)
                {
                    return;
                }

                _isDisposed = true;
            }

            // Raised before the channel closes, so pending calls can still finish on it.
            Disposing?.Invoke(this, EventArgs.Empty);

            lock (_syncRoot)
            {
                channel = _channel;
                _channel = null;
            }

            if (channel != null)
            {
                var communicationObject = (ICommunicationObject)channel;
                Unhook(communicationObject);

                try
                {
                    ((ICommandQueryChannel)channel).UnsubscribeFromEvents();

                    // Mono's service end never answers the close of a duplex session, so there a
                    // close could only wait out its timeout: the channel is aborted instead.
                    if (MonoRuntime.IsRunning)
                    {
                        communicationObject.Abort();
                    }
                    else
                    {
                        communicationObject.Close();
                    }
                }
                catch (Exception exception) when (exception is CommunicationException || exception is TimeoutException)
                {
                    Logger.Warn(exception, "Failed closing the service channel, aborting");

                    communicationObject.Abort();
                }
            }
        }

        private IChannel Open()
        {
            var channel = _channelFactory.Create(_callbackChannel);
            var communicationObject = (ICommunicationObject)channel;

            try
            {
                communicationObject.Open();
                ((ICommandQueryChannel)channel).SubscribeToEvents();
            }
            catch (Exception exception) when (exception is CommunicationException || exception is TimeoutException)
            {
                communicationObject.Abort();

                throw new ServiceUnavailableException("The service is not available.", exception);
            }

            communicationObject.Faulted += HandleChannelEnded;
            communicationObject.Closed += HandleChannelEnded;

            return channel;
        }

        private void HandleChannelEnded(object sender, EventArgs e)
        {
            var communicationObject = (ICommunicationObject)sender;
            Unhook(communicationObject);

            bool dropped;

            lock (_syncRoot)
            {
                // Only the current channel's end is a drop; one replaced or disposed meanwhile is
                // not.
                dropped = ReferenceEquals(_channel, sender);

                if (dropped)
                {
                    _channel = null;
                }
            }

            if (communicationObject.State == CommunicationState.Faulted)
            {
                communicationObject.Abort();
            }

            if (dropped)
            {
                Logger.Trace("Service communication dropped");

                Drop?.Invoke(this, new DropEventArgs(false));
            }
        }

        private void Unhook(ICommunicationObject communicationObject)
        {
            communicationObject.Faulted -= HandleChannelEnded;
            communicationObject.Closed -= HandleChannelEnded;
        }
    }
}
