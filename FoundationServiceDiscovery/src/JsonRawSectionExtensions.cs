/*
 * Parses a raw section's bytes as one JSON object with Newtonsoft.Json, either awaited with
 * cancellation or blocking. Both copy the value into a memory stream, read it as text and turn any
 * JsonException into a ServiceDiscoveryException that names the section key and metadata id.
 */
using Foundation.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;
using System.IO;
using System.Threading.Tasks;

namespace Foundation.ServiceDiscovery
{
    public static class JsonRawSectionExtensions
    {
        public static async Task<JObject> ToJsonObjectAsync(this IRawSection rawSection, System.Threading.CancellationToken cancellationToken = default)
        {
            Check.NotNull(rawSection, nameof(rawSection));

            try
            {
                // ToArray copies the value, and disposing the StreamReader also disposes this
                // stream.
                var stream = new MemoryStream(rawSection.Value.ToArray());

                using (var reader = new StreamReader(stream))
                using (var jsonReader = new JsonTextReader(reader))
                    return await JObject.LoadAsync(jsonReader, cancellationToken).ConfigureAwait(false);
            }
            catch (JsonException e)
            {
                // Content that is not a JSON object, such as an array, makes the load throw a
                // JsonReaderException, which is a JsonException, so it is reported here too.
                // Cancellation is not caught.
                throw new ServiceDiscoveryException($"Failed to deserialize raw section 'key:{rawSection.SectionKey}, id:{rawSection.Metadata.Id}' to JSON.\n--> {e.Message}", e);
            }
        }

        [NotNull]
        public static JObject ToJsonObject([NotNull] this IRawSection rawSection)
        {
            Check.NotNull(rawSection, nameof(rawSection));

            try
            {
                var stream = new MemoryStream(rawSection.Value.ToArray());

                using (var reader = new StreamReader(stream))
                using (var jsonReader = new JsonTextReader(reader))
                    return JObject.Load(jsonReader);
            }
            catch (JsonException e)
            {
                throw new ServiceDiscoveryException($"Failed to deserialize raw section 'key:{rawSection.SectionKey}, id:{rawSection.Metadata.Id}' to JSON.\n--> {e.Message}", e);
            }
        }
    }
}
