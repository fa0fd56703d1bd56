using System;
using Microsoft.MinIoC;

namespace Calvotor.Sdk.Setup.Actions.IoC
{
    /// <summary>
    /// Builds one registry over a single MinIoC container; Build returns that same instance every
    /// time.
    /// </summary>
    internal sealed class ServiceRegistryBuilder
    {
        private readonly ServiceRegistry _registry;

        public ServiceRegistryBuilder()
        {
            _registry = new ServiceRegistry(new Container());

            // The registry registers itself so resolved services can take IServiceRegistry as a
            // dependency.
            AddToRegistry(
                ServiceModule.Create(
                    registrar =>
                    {
                        registrar.RegisterInstance<IServiceRegistry>(_registry);
                    }));
        }

        public IServiceRegistry Build()
        {
            return _registry;
        }

        /// <summary>
        /// Registers immediately against the live registry, so modules added later can override or
        /// depend on earlier ones only as the container allows.
        /// </summary>
        public ServiceRegistryBuilder AddToRegistry(IServiceModule module)
        {
            module.Register(_registry);
            return this;
        }

        private sealed class ServiceRegistry : IServiceRegistry
        {
            private readonly Container _container;

            public ServiceRegistry(Container container)
            {
                _container = container;
            }

            /// <summary>
            /// Disposing the registry disposes the container it owns.
            /// </summary>
            public void Dispose()
            {
                _container.Dispose();
            }

            public object GetService(Type serviceType)
            {
                return _container.GetService(serviceType);
            }

            public void Register(Type serviceType, Func<object> instanceCreator)
            {
                _container.Register(serviceType, instanceCreator);
            }

            public void Register(Type serviceType, Type implementationType)
            {
                _container.Register(serviceType, implementationType);
            }

            /// <summary>
            /// Concrete-type registration maps the type onto itself.
            /// </summary>
            public void Register(Type concreteType)
            {
                _container.Register(concreteType, concreteType);
            }

            public void Register<TService>(Func<TService> instanceCreator)
                where TService : class
            {
                _container.Register(instanceCreator);
            }

            public void Register<TService, TImplementation>()
                where TService : class
                where TImplementation : class, TService
            {
                _container.Register<TService, TImplementation>();
            }

            public void Register<TConcrete>()
                where TConcrete : class
            {
                _container.Register<TConcrete, TConcrete>();
            }

            /// <summary>
            /// The captured instance is returned on every resolve, so no AsSingleton is needed.
            /// </summary>
            public void RegisterInstance(Type serviceType, object instance)
            {
                _container.Register(serviceType, () => instance);
            }

            public void RegisterInstance<TService>(TService instance)
                where TService : class
            {
                _container.Register(() => instance);
            }

            /// <summary>
            /// Singleton variants call AsSingleton so the creator runs at most once per container.
            /// </summary>
            public void RegisterSingleton(Type serviceType, Func<object> instanceCreator)
            {
                _container.Register(serviceType, instanceCreator).AsSingleton();
            }

            public void RegisterSingleton(Type serviceType, Type implementationType)
            {
                _container.Register(serviceType, implementationType).AsSingleton();
            }

            public void RegisterSingleton<TService>(Func<TService> instanceCreator)
                where TService : class
            {
                _container.Register(instanceCreator).AsSingleton();
            }

            public void RegisterSingleton<TService, TImplementation>()
                where TService : class
                where TImplementation : class, TService
            {
                _container.Register<TService, TImplementation>().AsSingleton();
            }

            public void RegisterSingleton<TConcrete>()
                where TConcrete : class
            {
                _container.Register<TConcrete, TConcrete>().AsSingleton();
            }

            public TService GetInstance<TService>()
                where TService : class
            {
                // The "as" cast yields null instead of throwing if the resolved object is not a
                // TService.
                return GetInstance(typeof(TService)) as TService;
            }

            public object GetInstance(Type serviceType)
            {
                return GetService(serviceType);
            }
        }
    }
}
