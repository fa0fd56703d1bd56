/*
 * Exposes a discoverer's entity as an observable stream or as a synchronous value holder. The
 * abstract base class serves any entity type that lives in one configuration section: a subclass
 * supplies the section key and a default value. The shared configuration discoverer is then asked
 * for that section, and each section it emits is reduced to its Value. The extension methods build
 * on the discoverer's GetObservable, supplying a no-op parameters action when the caller has
 * nothing to customise.
 */
using System;
using System.Linq;
using Foundation.Annotations;
using Foundation.Common.Data;
using Foundation.Common.Reactive;

namespace Foundation.ServiceDiscovery.Configuration
{
    public static class ServiceConfigurationDiscovererExtensions
    {
        public static IObservable<TEntity> GetObservable<TEntity>(this IServiceConfigurationDiscoverer<TEntity> discoverer)
        {
            Check.NotNull(discoverer, nameof(discoverer));

            // The empty action leaves the discovery parameters builder untouched, so the default
            // parameters are used.
            return discoverer.GetObservable(_ => { });
        }

        /// <summary>
        /// A holder of the discovered entity: the default configuration until the first value is
        /// discovered, then each value the discoverer gives.
        /// </summary>
        public static SynchronousValueHolder<TEntity> ToValueHolder<TEntity>(this IServiceConfigurationDiscoverer<TEntity> discoverer)
        {
            Check.NotNull(discoverer, nameof(discoverer));

            // One observable is created and shared: the holder pulls the next value through
            // GetNextAsync and subscribes for later values on the same stream.
            var observable = discoverer.GetObservable();
            return new SynchronousValueHolder<TEntity>(() => observable.GetNextAsync(), observable.Subscribe, discoverer.DefaultConfiguration);
        }
    }

    public abstract class ServiceConfigurationDiscoverer<TEntity> : IServiceConfigurationDiscoverer<TEntity>
    {
        private readonly IConfigurationDiscoverer configurationDiscoverer;

        protected ServiceConfigurationDiscoverer(IConfigurationDiscoverer configurationDiscoverer)
        {
            Check.NotNull(configurationDiscoverer, nameof(configurationDiscoverer));
            this.configurationDiscoverer = configurationDiscoverer;
        }

        public abstract TEntity DefaultConfiguration { get; }

        /// <summary>
        /// Identifies which configuration section the shared discoverer queries for this entity
        /// type.
        /// </summary>
        protected abstract SectionKey SectionKey { get; }

        public IObservable<TEntity> GetObservable(Action<IServiceDiscoveryParametersBuilder> buildParametersAction)
        {
            // The default configuration goes along with the section key, so the discoverer has a
            // value to emit when it can supply no section.
            return this.configurationDiscoverer
                .GetObservable(this.SectionKey, buildParametersAction, this.DefaultConfiguration)
                .Select(section => section.Value);
        }
    }
}
