/*
 * Exposes an IServiceRegistry through System.IServiceProvider, so code written against the
 * standard interface can resolve from it.
 */
using System;
using Foundation.Annotations;

namespace Foundation.Composition
{
    public sealed class ServiceProviderAdapter : IServiceProvider
    {
        private readonly IServiceRegistry _serviceRegistry;

        public ServiceProviderAdapter(IServiceRegistry serviceRegistry)
        {
            Check.NotNull(serviceRegistry, nameof(serviceRegistry));

            _serviceRegistry = serviceRegistry;
        }

        public object GetService(Type serviceType)
        {
            // Forwards directly, so for unregistered types the result is whatever GetInstance
            // does.
            return _serviceRegistry.GetInstance(serviceType);
        }
    }
}
