using System;

namespace Foundation.ServiceDiscovery
{
    /// <summary>
    ///     • Represents a section for service discovery.
    /// </summary>
    /// <typeparam name="T">The generic type existing inside the section.</typeparam>
    public sealed record Section<T> : ISection
    {
        /// <summary>
        ///     • Constructs a record out of the specified values.
        /// </summary>
        /// <param name="key">The key of this section.</param>
        /// <param name="metadata">The metadata of this section.</param>
        /// <param name="value">The value existing inside this section.</param>
        /// <param name="customData">Optional custom data of this section.</param>
        /// <exception cref="ArgumentNullException"><paramref name="key"/> or <paramref name="metadata"/> is null.</exception>
        public Section(SectionKey key, SectionMetadata metadata, T value, SectionCustomData? customData = null)
        {
            // Key and metadata are required, while value and custom data may be null.
            Annotations.Check.NotNull(key, nameof(key));
            Annotations.Check.NotNull(metadata, nameof(metadata));

            SectionKey = key;
            Metadata = metadata;
            // Value is stored as given; for a reference type T the record shares that object with
            // the caller rather than owning a copy.
            Value = value;
            // Without custom data the section gets its own empty bag, so a source can be set on it.
            CustomData = customData ?? new SectionCustomData();
        }

        /// <summary>
        ///     • The key of this section.
        /// </summary>
        public SectionKey SectionKey { get; }

        /// <summary>
        ///     • The metadata of this section.
        /// </summary>
        public SectionMetadata Metadata { get; }

        /// <summary>
        ///     • The custom data of this section.
        /// </summary>
        public SectionCustomData CustomData { get; }

        /// <summary>
        ///     • The value existing inside this section.
        /// </summary>
        public T Value { get; }
    }
}
