/*
 * Builds WCF duplex channels to the configured endpoint. The constructor makes one
 * DuplexChannelFactory from the configured binding and address. Create then opens a channel for
 * each callback instance, so server callbacks reach that instance, and Dispose releases the
 * factory.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using Foundation.Annotations;
using Foundation.Common;

namespace Foundation.Rpc.Client
{
    internal sealed class ChannelFactory : IChannelFactory, IDisposable
    {
        private readonly IRpcConfiguration _rpcConfiguration;
        private readonly DuplexChannelFactory<ICommandQueryChannel> _factory;

        public ChannelFactory(
            IRpcConfiguration rpcConfiguration,
            ICallbackChannelTypeResolver callbackChannelTypeResolver)
        {
            Check.NotNull(rpcConfiguration, nameof(rpcConfiguration));
            Check.NotNull(callbackChannelTypeResolver, nameof(callbackChannelTypeResolver));

            _rpcConfiguration = rpcConfiguration;

            _factory = new DuplexChannelFactory<ICommandQueryChannel>(
                new InstanceContext(callbackChannelTypeResolver.CallbackChannelType),
                _rpcConfiguration.DefaultBinding,
                _rpcConfiguration.DefaultEndpointAddress);
        }

        public IChannel Create(ICallbackChannel callbackInstance)
        {
            // Each channel gets its own InstanceContext wrapping callbackInstance, used in place
            // of the factory's context.
            ICommandQueryChannel channel = _factory.CreateChannel(new InstanceContext(callbackInstance));
            // With a debugger attached, the operation timeout stays as the binding set it.
            // Otherwise it is replaced by DefaultOperationTimeout, the same value the callback
            // timer uses.
            if (!Debugger.IsAttached)
            {
                if (channel is IContextChannel contextChannel)
                {
                    contextChannel.OperationTimeout = _rpcConfiguration.DefaultOperationTimeout;
                }
            }
            return channel;
        }

        public Type GetChannelType()
        {
            return typeof(ICommandQueryChannel);
        }

        public void Dispose()
        {
            Disposable.TryDispose(_factory);
        }
    }
}
