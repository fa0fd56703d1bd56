using System;
using System.Collections.Generic;
using Foundation.Annotations;

namespace Foundation.ServiceDiscovery.Internal
{
    /// <summary>
    ///     • Represents the response of a querying search.
    /// </summary>
    internal sealed class QuerySectionsResponse
    {
        private readonly TimeSpan timespan;
        private readonly IReadOnlyCollection<IRawSection> sections;

        /// <summary>
        ///     • Constructs a response out of the specified values.
        /// </summary>
        /// <param name="requestInterval">The request interval as suggested from the API.</param>
        /// <param name="sections">The fetched sections.</param>
        /// <exception cref="ArgumentNullException"><paramref name="sections"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="requestInterval"/> is not in the range from 0 seconds to maximum positive seconds.</exception>
        public QuerySectionsResponse(TimeSpan requestInterval, IReadOnlyCollection<IRawSection> sections)
        {
            // Negative intervals are rejected; zero is allowed and leaves it to the caller to
            // decide what an immediate re-request means.
            Check.InRange(ref requestInterval, nameof(requestInterval), TimeSpan.Zero, TimeSpan.MaxValue);
            // An empty collection is accepted and represents a response with no sections.
            Check.NotNull(sections, nameof(sections));

            this.timespan = requestInterval;
            this.sections = sections;
        }

        /// <summary>
        ///     • The request interval as suggested by the api.
        /// </summary>
        public TimeSpan RequestInterval => timespan;

        /// <summary>
        ///     • The sections that have been fetched from the api.
        /// </summary>
        public IReadOnlyCollection<IRawSection> Sections => sections;
    }
}
