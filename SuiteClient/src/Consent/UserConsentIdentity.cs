using System;
using Foundation.Annotations;

namespace Suite.Client.Consent
{
    /// <summary>
    /// Represents a consent.
    /// </summary>
    [Serializable]
    public sealed record UserConsentIdentity
    {
        /// <summary>
        /// Gets the empty <see cref="UserConsentIdentity"/>.
        /// </summary>
        public static readonly UserConsentIdentity Empty = new(string.Empty);

        /// <summary>
        /// Record equality compares this field, so two instances with the same text are equal and
        /// match in the consent set.
        /// </summary>
        private readonly string _identifier;

        private UserConsentIdentity(string identifier)
        {
            // Only Empty is built with an empty string; Create rejects empty text so no other
            // identity can equal Empty.
            Check.NotNull(identifier, nameof(identifier));

            _identifier = identifier;
        }

        /// <summary>
        /// Creates a new <see cref="UserConsentIdentity"/> for specified identifier.
        /// </summary>
        /// <param name="identifier">The textual identifier.</param>
        /// <returns>A new <see cref="UserConsentIdentity"/> instance.</returns>
        public static UserConsentIdentity Create(string identifier)
        {
            // Rejects empty identifiers, keeping Empty the single identity with empty text.
            _ = Check.NotEmpty(identifier, nameof(identifier));

            return new UserConsentIdentity(identifier);
        }

        /// <inheritdoc />
        public override string ToString() => _identifier;
    }
}
