/*
 * Turns raw sections into typed sections by deserializing their bytes, by default with the
 * BinaryJson serializer from ObjectFormatter. ToSection throws a ServiceDiscoveryException when
 * the bytes cannot be read. ToSectionOrDefault calls it and falls back to a given value when the
 * section is null or unreadable. IsNull and HasValue test the metadata against
 * SectionMetadata.Null and check the value's length.
 */
using System.IO;
using System.Runtime.Serialization;
using Foundation.Annotations;
using Foundation.Common.Reflection;
using Foundation.Common.Serialization;
using NLog;

namespace Foundation.ServiceDiscovery
{
    public static class RawSectionExtensions
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        [NotNull]
        public static Section<T> ToSectionOrDefault<T>([NotNull] this IRawSection rawSection, T fallbackValue)
        {
            Check.NotNull(rawSection, nameof(rawSection));

            // A null section skips deserialization and goes straight to the fallback, without
            // logging an error.
            if (!rawSection.IsNull())
            {
                try
                {
                    return rawSection.ToSection<T>();
                }
                catch (ServiceDiscoveryException e)
                {
                    // Only deserialization failures are swallowed here; any other exception from
                    // ToSection propagates.
                    Logger.Error(e, $"Could not deserialize section containing {rawSection.SectionKey}");
                }
            }

            // The fallback section gets a new SectionMetadata instead of the raw one, and its
            // custom data is marked with the source "fallback".
            var section = new Section<T>(rawSection.SectionKey, new SectionMetadata(), fallbackValue);
            section.CustomData.SetSource("fallback");

            return section;
        }

        [NotNull]
        public static Section<T> ToSection<T>([NotNull] this IRawSection rawSection)
        {
            return rawSection.ToSection<T>(ObjectFormatter.GetSerializer<T>(MarkupType.BinaryJson));
        }

        [NotNull]
        public static Section<T> ToSection<T>([NotNull] this IRawSection rawSection, [NotNull] ISerializerProxy<T> serializer)
        {
            Check.NotNull(rawSection, nameof(rawSection));
            Check.NotNull(serializer, nameof(serializer));

            try
            {
                var stream = new MemoryStream(rawSection.Value.ToArray());
                using (stream)
                {
                    var value = serializer.ReadObject(stream);
                    // A null result is raised as a SerializationException, so the catch below
                    // reports it like any other unreadable payload.
                    if (value is null)
                        throw new SerializationException();

                    return new Section<T>(rawSection.SectionKey, rawSection.Metadata, value, rawSection.CustomData);
                }
            }
            catch (SerializationException e)
            {
                throw new ServiceDiscoveryException($"Failed to deserialize raw section 'key:{rawSection.SectionKey}, id:{rawSection.Metadata.Id}' to '{typeof(T).GetPrettyTypeName()}'.\n--> {e.Message}", e);
            }
        }

        public static bool IsNull([NotNull] this IRawSection rawSection)
        {
            Check.NotNull(rawSection, nameof(rawSection));

            // IsNull and HasValue are not opposites. Null metadata with a non-empty value
            // satisfies neither, and so does other metadata with an empty value.
            return rawSection.Metadata == SectionMetadata.Null &&
                   rawSection.Value.Length == 0;
        }

        public static bool HasValue([NotNull] this IRawSection rawSection)
        {
            Check.NotNull(rawSection, nameof(rawSection));

            return rawSection.Metadata != SectionMetadata.Null
                   && rawSection.Value.Length > 0;
        }
    }
}
