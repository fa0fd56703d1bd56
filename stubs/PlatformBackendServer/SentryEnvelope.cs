// Part of the platform backend stand-in, for the error tracker's (Sentry's) intake: reads a
// report posted as an envelope (/api/<project>/envelope/): the envelope header, then items, each
// a header line whose length (when given) counts the payload's bytes. Event payloads are JSON;
// attachments are kept as base64.
using System;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PlatformBackendServer
{
    internal static class SentryEnvelope
    {
        public static JObject Read(byte[] raw)
        {
            var position = 0;
            var envelope = JObject.Parse(Line(raw, ref position));
            var items = new JArray();
            while (position < raw.Length)
            {
                var item = JObject.Parse(Line(raw, ref position));
                var length = (int?)item["length"];
                byte[] payload;
                if (length == null)
                {
                    payload = Encoding.UTF8.GetBytes(Line(raw, ref position));
                }
                else if (length.Value < 0 || position + length.Value > raw.Length)
                {
                    throw new JsonException("An item is shorter than its length.");
                }
                else
                {
                    payload = new byte[length.Value];
                    Array.Copy(raw, position, payload, 0, length.Value);
                    position += length.Value + 1;
                }

                item["payload"] = (string?)item["type"] == "attachment"
                    ? Convert.ToBase64String(payload)
                    : JToken.Parse(Encoding.UTF8.GetString(payload));
                items.Add(item);
            }

            envelope["items"] = items;
            return envelope;
        }

        /// <summary>The text up to the next newline (or the end), moving past the newline.</summary>
        private static string Line(byte[] raw, ref int position)
        {
            var end = Array.IndexOf(raw, (byte)'\n', position);
            end = end < 0 ? raw.Length : end;
            var line = Encoding.UTF8.GetString(raw, position, end - position);
            position = end + 1;
            return line;
        }
    }
}
