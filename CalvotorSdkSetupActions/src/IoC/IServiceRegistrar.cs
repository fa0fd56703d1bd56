using System;

namespace Calvotor.Sdk.Setup.Actions.IoC
{
    /// <summary>
    /// Registrations of one action run: plain registrations create a new instance on every
    /// resolve, singletons one per registry, instances are returned as given.
    /// </summary>
    public interface IServiceRegistrar
    {
        void Register(Type serviceType, Func<object> instanceCreator);

        void Register(Type serviceType, Type implementationType);

        /// <summary>
        /// The concrete type is both the service and its implementation.
        /// </summary>
        void Register(Type concreteType);

        void Register<TService>(Func<TService> instanceCreator)
            where TService : class;

        void Register<TService, TImplementation>()
            where TService : class
            where TImplementation : class, TService;

        void Register<TConcrete>()
            where TConcrete : class;

        /// <summary>
        /// The instance is returned as given on every resolve. The registry did not create it, so
        /// disposing the registry does not dispose it.
        /// </summary>
        void RegisterInstance(Type serviceType, object instance);

        void RegisterInstance<TService>(TService instance)
            where TService : class;

        /// <summary>
        /// The creator runs at most once per registry, and later resolves get the same object.
        /// </summary>
        void RegisterSingleton(Type serviceType, Func<object> instanceCreator);

        void RegisterSingleton(Type serviceType, Type implementationType);

        void RegisterSingleton<TService>(Func<TService> instanceCreator)
            where TService : class;

        void RegisterSingleton<TService, TImplementation>()
            where TService : class
            where TImplementation : class, TService;

        void RegisterSingleton<TConcrete>()
            where TConcrete : class;
    }
}
