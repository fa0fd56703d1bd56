using System;
using System.Collections.Generic;
using System.Linq;

using Foundation.Diagnostics.LogsGatherers.Filters;

namespace Foundation.Diagnostics.LogsGatherers
{
    /// <summary>
    ///     <para>
    ///         Represents a base class for implementations of the <see cref="ILogEnumerationProperties" /> contract.
    ///     </para>
    /// </summary>
    public abstract class LogEnumerationPropertiesBase : ILogEnumerationProperties
    {
        /// <inheritdoc />
        public abstract IEnumerable<LogEnumerationProperty> GetLogEnumerationProperties();

        /// <summary>
        ///     	Creates a property for every combination of path and pattern.
        /// </summary>
        /// <param name="paths">The paths.</param>
        /// <param name="patterns">The patterns.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="scope">The scope.</param>
        /// <returns>The properties for all paths and patterns.</returns>
        protected static IEnumerable<LogEnumerationProperty> GetProperties(
            IEnumerable<string> paths, 
            IEnumerable<string> patterns,
            ILogFilesFilter filter,
            String scope)
        {
            // Cross product: 2 paths and 3 patterns give 6 properties, ordered by path and then by
            // pattern. No paths or no patterns gives an empty result. The patterns sequence is
            // enumerated once per path, and every property shares the same filter and scope.
            return paths.SelectMany(p => patterns.Select(p2 => 
                                                             new LogEnumerationProperty(p, 
                                                                                        p2, 
                                                                                        filter,
                                                                                        scope)));
        }
    }
}
