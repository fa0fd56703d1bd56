using System.Collections.Generic;

namespace Foundation.ServiceDiscovery
{
    /// <summary>
    ///     • Provides methods to control service discovery.
    /// </summary>
    public static class ServiceDiscoveryControlsExtensions
    {
        /// <summary>
        ///     • Requests the section to be updated.
        /// </summary>
        /// <param name="controls">The controls.</param>
        /// <param name="queryKeys">The keys of the sections that are to be updated.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="controls"/> is <see langword="null"/>.</exception>
        public static void RequestSectionsUpdate(this IServiceDiscoveryControls controls, params SectionParametersQuery[] queryKeys)
        {
            Annotations.Check.NotNull(controls, nameof(controls));
            // The cast picks the collection overload instead of recursing into this params method;
            // an empty call passes an empty array, not null.
            controls.RequestSectionsUpdate((IReadOnlyCollection<SectionParametersQuery>)queryKeys);
        }
    }
}
