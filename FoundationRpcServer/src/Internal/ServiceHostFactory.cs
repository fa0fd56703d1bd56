/*
 * Builds and opens a WCF service host that serves the command/query channel taken from the service
 * registry, on the configured default binding and endpoint address. CreateAsync resolves the
 * channel, waits until the host has opened, and only then wraps it in a WcfServiceHost.
 */
using System.ServiceModel;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Composition;

namespace Foundation.Rpc.Server.Internal
{
    internal sealed class ServiceHostFactory : IServiceHostFactory
    {
        private readonly IServiceRegistry _serviceRegistry;

        private readonly IRpcConfiguration _rpcConfiguration;

        public ServiceHostFactory(IServiceRegistry serviceRegistry, IRpcConfiguration rpcConfiguration)
        {
            Check.NotNull(serviceRegistry);
            Check.NotNull(rpcConfiguration);
            _serviceRegistry = serviceRegistry;
            _rpcConfiguration = rpcConfiguration;
        }

        public async Task<IWcfServiceHost> CreateAsync()
        {
            var commandQueryChannel = _serviceRegistry.GetInstance<ICommandQueryChannel>();
            // ConfigureAwait(false) lets the rest of the method continue on any thread instead of
            // returning to the caller's context.
            var communicationObject = await OpenAsync(commandQueryChannel, _rpcConfiguration.DefaultEndpointAddress).ConfigureAwait(false);
            return new WcfServiceHost(communicationObject);
        }

        private async Task<ICommunicationObject> OpenAsync(ICommandQueryChannel channel, EndpointAddress address)
        {
            Check.NotNull(channel);
            Check.NotNull(address);
            var host = CreateServiceHost(channel, address);
            // The host is returned only after opening finishes, so callers receive a host that is
            // already listening.
            await host.OpenAsync().ConfigureAwait(false);
            return host;
        }

        private ServiceHost CreateServiceHost(ICommandQueryChannel channel, EndpointAddress address)
        {
            // Passing an object rather than a type makes WCF use this one channel instance for
            // every call.
            var host = new ServiceHost(channel);
            host.AddServiceEndpoint(typeof(ICommandQueryChannel), _rpcConfiguration.DefaultBinding, address.Uri);
            return host;
        }
    }
}
