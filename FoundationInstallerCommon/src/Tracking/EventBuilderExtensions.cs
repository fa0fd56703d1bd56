using System.Collections.Generic;
using Foundation.Annotations;

namespace Foundation.Installer.Common.Tracking
{
    /// <summary>
    /// Builder related extensions.
    /// </summary>
    public static class EventBuilderExtensions
    {
        /// <summary>
        /// Adds properties to specified payload without validation.
        /// </summary>
        /// <param name="payload">Dictionary that can be modified.</param>
        /// <param name="builder">The builder.</param>
        public static IReadOnlyDictionary<string, object> UpdateProperties([NotNull] this IReadOnlyDictionary<string, object> payload, [NotNull]IEventBuilder builder)
        {
            // Only the builder is checked; the payload is passed on as given.
            Check.NotNull(builder, nameof(builder));

            return builder.UpdateProperties(payload);
        }
    }
}
