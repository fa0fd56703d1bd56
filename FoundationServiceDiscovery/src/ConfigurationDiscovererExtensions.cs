using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Extensions;
using Foundation.Common.Reactive;

namespace Foundation.ServiceDiscovery
{
    /// <summary>
    /// Provides extension methods for the <see cref="IConfigurationDiscoverer"/> interface.
    /// </summary>
    public static class ConfigurationDiscovererExtensions
    {
        /// <summary>
        /// Gets an observable with a sequence of typed sections for the specified key, reason, and parameter builder action.
        /// </summary>
        /// <typeparam name="T">The type of the values contained by the section.</typeparam>
        /// <param name="configurationDiscoverer">The configuration discoverer to extend.</param>
        /// <param name="key">The key of the section(s).</param>
        /// <param name="reason">The reason for discovering the section(s).</param>
        /// <param name="buildParametersAction">An action to build service discovery parameters.</param>
        /// <returns>An observable with a sequence of typed sections for the specified key, reason, and parameter builder action.</returns>
        [NotNull]
        public static IObservable<Section<T>> GetObservable<T>([NotNull] this IConfigurationDiscoverer configurationDiscoverer, [NotNull] SectionKey key, Reason reason, [NotNull] Action<IServiceDiscoveryParametersBuilder> buildParametersAction)
        {
            // The discoverer is checked here; key, reason and the build action are passed through
            // unchecked to the interface method, which receives them first.
            Check.NotNull(configurationDiscoverer, nameof(configurationDiscoverer));

            // Each raw section is converted as it arrives, so a section that fails to deserialize
            // raises ServiceDiscoveryException inside Select, which ends the sequence with an
            // error instead of skipping the section.
            return configurationDiscoverer.GetObservable(key, reason, buildParametersAction)
                                          .Select(section => section.ToSection<T>());
        }

        /// <summary>
        /// Gets an observable with a sequence of typed sections for the key, reason, parameter builder action, and fallback value.
        /// </summary>
        /// <typeparam name="T">The type of the value of the section in the observable sequence.</typeparam>
        /// <param name="configurationDiscoverer">The configuration discoverer to extend.</param>
        /// <param name="key">The key of the section to discover.</param>
        /// <param name="reason">The reason for discovering the section.</param>
        /// <param name="buildParametersAction">An action to build service discovery parameters.</param>
        /// <param name="fallbackValue">The fallback value to use it the section cannot be discovered.</param>
        /// <returns>An observable with a sequence of typed sections for the specified key, reason, parameter builder action, and fallback value.</returns>
        [NotNull]
        public static IObservable<Section<T>> GetObservable<T>([NotNull] this IConfigurationDiscoverer configurationDiscoverer, [NotNull] SectionKey key, Reason reason, [NotNull] Action<IServiceDiscoveryParametersBuilder> buildParametersAction, T fallbackValue)
        {
            // Only the discoverer is checked; the fallback value may be null or default and is
            // used as is.
            Check.NotNull(configurationDiscoverer, nameof(configurationDiscoverer));

            // Unlike the overload without a fallback, a null section or a failed conversion yields
            // a section holding the fallback value, so the sequence keeps running.
            return configurationDiscoverer.GetObservable(key, reason, buildParametersAction)
                                          .Select(section => section.ToSectionOrDefault(fallbackValue));
        }

        /// <summary>
        /// Gets an observable with a sequence of typed sections for the key, parameter builder action, and fallback value.
        /// </summary>
        /// <typeparam name="T">The type of the value of the section in the observable sequence.</typeparam>
        /// <param name="configurationDiscoverer">The configuration discoverer to extend.</param>
        /// <param name="key">The key of the section to discover.</param>
        /// <param name="buildParametersAction">An action to build service discovery parameters.</param>
        /// <param name="fallbackValue">The fallback value to use it the section cannot be discovered.</param>
        /// <returns>An observable with a sequence of typed sections for the specified key, parameter builder action, and fallback value.</returns>
        [NotNull]
        public static IObservable<Section<T>> GetObservable<T>([NotNull] this IConfigurationDiscoverer configurationDiscoverer, [NotNull] SectionKey key, [NotNull] Action<IServiceDiscoveryParametersBuilder> buildParametersAction, T fallbackValue)
        {
            // The check is repeated so the exception names this method's argument before
            // delegating.
            Check.NotNull(configurationDiscoverer, nameof(configurationDiscoverer));

            // Passes Reason.Empty so this overload behaves like the one taking a reason, with no
            // reason given.
            return configurationDiscoverer.GetObservable(key, Reason.Empty, buildParametersAction, fallbackValue);
        }

        /// <summary>
        /// Gets an observable with a sequence of typed sections for the specified key and fallback value.
        /// </summary>
        /// <typeparam name="T">The type of the value of the section in the observable sequence.</typeparam>
        /// <param name="configurationDiscoverer">The configuration discoverer to extend.</param>
        /// <param name="key">The key of the section(s) to discover.</param>
        /// <param name="fallbackValue">The fallback value to use it the section cannot be discovered.</param>
        /// <returns>An observable with a sequence of typed sections for the specified key and fallback value.</returns>
        [NotNull]
        public static IObservable<Section<T>> GetObservable<T>([NotNull] this IConfigurationDiscoverer configurationDiscoverer, [NotNull] SectionKey key, T fallbackValue)
        {
            // The check here reports the caller's argument rather than failing deeper in the
            // chain.
            Check.NotNull(configurationDiscoverer, nameof(configurationDiscoverer));

            // The empty lambda supplies a build action that leaves the parameters untouched, so
            // the discovery runs with default parameters.
            return configurationDiscoverer.GetObservable(key, Reason.Empty, p => { }, fallbackValue);
        }

        /// <summary>
        /// Gets an observable with a sequence of typed sections for the specified key and reason.
        /// </summary>
        /// <typeparam name="T">The type of the value of the section in the observable sequence.</typeparam>
        /// <param name="configurationDiscoverer">The configuration discoverer to extend.</param>
        /// <param name="key">The key of the section to discover.</param>
        /// <param name="reason">The reason for discovering the section(s).</param>
        /// <returns>An observable with a sequence of typed sections for the specified key and reason.</returns>
        [NotNull]
        public static IObservable<Section<T>> GetObservable<T>([NotNull] this IConfigurationDiscoverer configurationDiscoverer, [NotNull] SectionKey key, Reason reason)
        {
            // Only the discoverer is checked; the key reaches the interface method unchanged.
            Check.NotNull(configurationDiscoverer, nameof(configurationDiscoverer));

            // Without a fallback, any conversion failure ends the sequence with an error.
            return configurationDiscoverer.GetObservable(key, reason, p => { })
                                          .Select(section => section.ToSection<T>());
        }

        /// <summary>
        /// Gets an observable with a sequence of typed sections for the specified key, reason, and fallback value.
        /// </summary>
        /// <typeparam name="T">The type of the value of the section in the observable sequence.</typeparam>
        /// <param name="configurationDiscoverer">The configuration discoverer to extend.</param>
        /// <param name="key">The key of the section</param>
        /// <param name="reason">The reason for discovering the section.</param>
        /// <param name="fallbackValue">The fallback value to use it the section cannot be discovered.</param>
        /// <returns>An observable with a sequence of typed sections for the specified key, reason, and fallback value.</returns>
        [NotNull]
        public static IObservable<Section<T>> GetObservable<T>([NotNull] this IConfigurationDiscoverer configurationDiscoverer, [NotNull] SectionKey key, Reason reason, T fallbackValue)
        {
            // The fallback is captured once and reused for every null or unreadable section in the
            // sequence.
            Check.NotNull(configurationDiscoverer, nameof(configurationDiscoverer));

            // Same conversion as the overload with a build action, but with default discovery
            // parameters.
            return configurationDiscoverer.GetObservable(key, reason, p => { })
                                          .Select(section => section.ToSectionOrDefault(fallbackValue));
        }

        /// <summary>
        /// Gets an observable with a sequence of raw sections for the specified key.
        /// </summary>
        /// <param name="configurationDiscoverer">The configuration discoverer to extend.</param>
        /// <param name="key">The key of the section to discover.</param>
        /// <returns>An observable with a sequence of raw sections for the specified key.</returns>
        [NotNull]
        public static IObservable<IRawSection> GetObservable([NotNull] this IConfigurationDiscoverer configurationDiscoverer, [NotNull] SectionKey key)
        {
            // Every raw overload ends at the interface method that takes key, reason and build
            // action.
            Check.NotNull(configurationDiscoverer, nameof(configurationDiscoverer));

            // Chains through the key-and-reason overload, which adds the empty build action.
            return configurationDiscoverer.GetObservable(key, Reason.Empty);
        }

        /// <summary>
        /// Gets an observable with a sequence of raw sections for the specified key and reason.
        /// </summary>
        /// <param name="configurationDiscoverer">The configuration discoverer to extend.</param>
        /// <param name="key">The key of the section to discover.</param>
        /// <param name="reason">The reason for discovering the section.</param>
        /// <returns>An observable with a sequence of raw sections for the specified key and reason.</returns>
        [NotNull]
        public static IObservable<IRawSection> GetObservable([NotNull] this IConfigurationDiscoverer configurationDiscoverer, [NotNull] SectionKey key, Reason reason)
        {
            // The check stops a null discoverer before the extension call.
            Check.NotNull(configurationDiscoverer, nameof(configurationDiscoverer));

            // An empty build action stands for "no extra parameters".
            return configurationDiscoverer.GetObservable(key, reason, p => { });
        }

        /// <summary>
        /// Gets an observable with a sequence of raw sections for the specified key and build parameters action.
        /// </summary>
        /// <param name="configurationDiscoverer">The configuration discoverer to extend.</param>
        /// <param name="key">The key of the section to discover.</param>
        /// <param name="buildParametersAction">An action to build service discovery parameters.</param>
        /// <returns>An observable with a sequence of raw sections for the specified key and build parameters action.</returns>
        [NotNull]
        public static IObservable<IRawSection> GetObservable([NotNull] this IConfigurationDiscoverer configurationDiscoverer, [NotNull] SectionKey key, [NotNull] Action<IServiceDiscoveryParametersBuilder> buildParametersAction)
        {
            // Only the discoverer is checked; a null build action is passed on unchanged.
            Check.NotNull(configurationDiscoverer, nameof(configurationDiscoverer));

            // The reason defaults to Reason.Empty when only a build action is given.
            return configurationDiscoverer.GetObservable(key, Reason.Empty, buildParametersAction);
        }

        /// <summary>
        /// Gets the next raw section of each of the specified keys, asked for in one batch.
        /// </summary>
        /// <param name="configurationDiscoverer">The configuration discoverer to extend.</param>
        /// <param name="keys">The keys of the sections to discover.</param>
        /// <param name="reason">The reason for discovering the sections.</param>
        /// <param name="buildParametersAction">An action to build service discovery parameters.</param>
        /// <param name="cancellationToken">Cancels the wait for the sections.</param>
        /// <returns>The sections, in the order of the keys.</returns>
        [NotNull]
        public static async Task<IReadOnlyList<IRawSection>> GetAllAsync([NotNull] this IBatchedConfigurationDiscoverer configurationDiscoverer, [NotNull] IEnumerable<SectionKey> keys, Reason reason, [NotNull] Action<IServiceDiscoveryParametersBuilder> buildParametersAction, CancellationToken cancellationToken = default)
        {
            Check.NotNull(configurationDiscoverer, nameof(configurationDiscoverer));
            Check.NotNull(keys, nameof(keys));

            Task<IRawSection>[] sections;

            // Every key is subscribed while the batch is open, so their updates go out together
            // when it closes.
            using (configurationDiscoverer.OpenBatch())
            {
                sections = keys.Select(key => configurationDiscoverer.GetObservable(key, reason, buildParametersAction).GetNextAsync(cancellationToken)).ToArray();
            }

            return await Task.WhenAll(sections).ConfigureAwait(false);
        }
    }
}
