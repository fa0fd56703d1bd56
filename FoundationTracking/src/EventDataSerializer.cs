using System.Collections.Generic;
using System.Text;
using Foundation.Annotations;
using Newtonsoft.Json;

namespace Foundation.Tracking
{
    /// <summary>
    /// Serializes event data as UTF-8 JSON.
    /// </summary>
    internal sealed class EventDataSerializer : IEventDataSerializer
    {
        public byte[] Serialize(IReadOnlyDictionary<string, object> eventData)
        {
            Check.NotNull(eventData, nameof(eventData));

            // UTF-8 without a byte order mark. EventRecord and GprBackendApi decode these bytes as
            // UTF-8.
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(eventData));
        }
    }
}
