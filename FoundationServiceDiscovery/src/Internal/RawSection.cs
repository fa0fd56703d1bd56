/*
 * Holds a section's key, metadata, byte payload and its own custom-data object in read-only
 * fields, and adds factories for sections without a value. The constructor checks key and metadata
 * for null but not the payload, so an empty memory is a valid value.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Foundation.Annotations;

namespace Foundation.ServiceDiscovery.Internal
{
    internal sealed class RawSection : IRawSection, ISection
    {
        private readonly SectionKey sectionKey;
        private readonly SectionMetadata metadata;
        private readonly SectionCustomData customData;
        private readonly ReadOnlyMemory<byte> valueBytes;

        public RawSection(SectionKey key, SectionMetadata metadata, ReadOnlyMemory<byte> valueBytes)
        {
            Check.NotNull(key, nameof(key));
            Check.NotNull(metadata, nameof(metadata));
            this.sectionKey = key;
            this.metadata = metadata;
            this.valueBytes = valueBytes;
            // Each instance creates its own custom-data object; none is taken from the caller.
            this.customData = new SectionCustomData();
        }

        public SectionKey SectionKey
        {
            get { return this.sectionKey; }
        }

        public SectionMetadata Metadata
        {
            get { return this.metadata; }
        }

        public SectionCustomData CustomData
        {
            get { return this.customData; }
        }

        public ReadOnlyMemory<byte> Value
        {
            get { return this.valueBytes; }
        }

        /// <summary>
        /// Pairs SectionMetadata.Null with an empty payload, so the section has neither metadata
        /// nor value.
        /// </summary>
        public static IRawSection CreateNullSection(SectionKey sectionKey)
        {
            return new RawSection(sectionKey, SectionMetadata.Null, ReadOnlyMemory<byte>.Empty);
        }

        /// <summary>
        /// Keeps the caller's metadata but gives an empty payload; the metadata still goes through
        /// the constructor's null check.
        /// </summary>
        public static IRawSection CreateEmptyValueSection(SectionKey sectionKey, SectionMetadata metadata)
        {
            return new RawSection(sectionKey, metadata, ReadOnlyMemory<byte>.Empty);
        }
    }
}
