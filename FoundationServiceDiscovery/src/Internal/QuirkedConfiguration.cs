/*
 * Looks up per-section overrides in the quirks store under ServiceDiscovery, then Sections, keyed
 * by section name, and turns a found JSON object into a raw section. TryGetQuirkedSection returns
 * false when quirks are disabled, when no entry exists, or when TryCreate rejects the entry.
 * TryCreate needs a "metadata" object with an Id and takes the optional "data" token as the
 * payload.
 */
using System;
using System.Globalization;
using Foundation.Annotations;
using Foundation.Common.Debugging;
using Newtonsoft.Json.Linq;
using NLog;

namespace Foundation.ServiceDiscovery.Internal
{
    /// <summary>
    ///     • Provides access to quirked configurations.
    /// </summary>
    internal sealed class QuirkedConfiguration : IQuirkedConfiguration
    {
        private static readonly ILogger log = LogManager.GetCurrentClassLogger();

        /// <inheritdoc />
        public bool TryGetQuirkedSection(SectionKey sectionKey, out IRawSection? rawSection)
        {
            Check.NotNull(sectionKey, nameof(sectionKey));

            if (Quirks.Instance.IsEnabled)
            {
                JObject? data = ((QuirkContainer)Quirks.Instance)["ServiceDiscovery"]["Sections"].Get<JObject?>(sectionKey.SectionName).Value;

                if (data is not null)
                {
                    return TryCreate(sectionKey, data, out rawSection);
                }
            }

            rawSection = null;
            return false;
        }

        private static bool TryCreate(SectionKey key, JObject data, out IRawSection? rawSection)
        {
            var metadataToken = data["metadata"];
            // A null, missing or non-object metadata token fails with an error log.
            if (metadataToken is not { Type: Newtonsoft.Json.Linq.JTokenType.Object })
            {
                log.Error(CultureInfo.InvariantCulture, "Head object metadata missing: {0}", key);
                rawSection = null;
                return false;
            }

            var payloadToken = data["data"];
            if (payloadToken is null)
            {
                log.Trace(CultureInfo.InvariantCulture, "No payload token defined: {0}", key);
            }

            SectionMetadata? metadata = metadataToken.ToObject<SectionMetadata>();

            // Metadata that deserializes to null or lacks an Id is rejected without any log entry.
            if (metadata?.Id is not null)
            {
                // The payload is the UTF-8 bytes of the data token's JSON text as JToken.ToString
                // writes it; an absent data token gives an empty payload rather than a failure.
                Memory<byte> payload = payloadToken is not null ? new Memory<byte>(System.Text.Encoding.UTF8.GetBytes(payloadToken.ToString())) : Memory<byte>.Empty;
                rawSection = new RawSection(key, metadata, payload);
                return true;
            }

            rawSection = null;
            return false;
        }
    }
}
