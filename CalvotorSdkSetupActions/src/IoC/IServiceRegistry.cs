using System;

namespace Calvotor.Sdk.Setup.Actions.IoC
{
    /// <summary>
    /// The registrar that also resolves; disposing it disposes the singletons it created.
    /// </summary>
    public interface IServiceRegistry : IServiceRegistrar, IServiceProvider, IDisposable
    {
        TService GetInstance<TService>()
            where TService : class;

        object GetInstance(Type serviceType);
    }
}
