/*
 * Generic wrappers over IServiceRegistry that pass typeof(TService) and cast the results back to
 * TService.
 */
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;

namespace Foundation.Composition
{
    /// <summary>
    /// Provides extension methods for <see cref="IServiceRegistry" />.
    /// </summary>
    public static class ServiceRegistryExtensions
    {
        public static IEnumerable<TService> GetAllInstances<TService>(
                this IServiceRegistry serviceRegistry)
            where TService : class
        {
            Check.NotNull(serviceRegistry, nameof(serviceRegistry));

            // Cast is lazy: elements are converted only as the result is enumerated, and an
            // element that is not a TService raises InvalidCastException at that point.
            return serviceRegistry.GetAllInstances(typeof(TService)).Cast<TService>();
        }

        public static TService GetInstance<TService>(this IServiceRegistry serviceRegistry)
            where TService : class
        {
            Check.NotNull(serviceRegistry, nameof(serviceRegistry));

            // A direct cast, so a non-null result of the wrong type throws InvalidCastException,
            // while a null result stays null.
            return (TService)serviceRegistry.GetInstance(typeof(TService));
        }

        public static bool IsRegistered<TService>(this IServiceRegistry serviceRegistry)
            where TService : class
        {
            Check.NotNull(serviceRegistry, nameof(serviceRegistry));

            return serviceRegistry.IsRegistered(typeof(TService));
        }
    }
}
