/*
 * Extension helpers for Newtonsoft JSON tokens: breadth-first enumeration, case-insensitive lookup
 * over several candidate keys, conversion of integer, date and time-span tokens to UTC instants,
 * and a round trip of a token through UTF-8 text, GZip and the ObjectProtector streams.
 * DeflateAndProtect stacks text writer, GZip and protecting stream over the target, while the
 * three reading methods stack exposing stream, GZip and reader in the reverse order. Unsupported
 * token types and read errors are logged through the one shared class logger.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading.Tasks;
using Foundation.Annotations;


using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using NLog;
using Foundation.Common.Security;

namespace Foundation.Common.Data
{
    public static class JsonExtensions
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Walks breadth-first with a queue and yields only the descendants, never the root itself.
        /// Enumerating a token gives its children, so a property is later followed by its value:
        /// for {"a":{"b":1}} the order is property a, object {"b":1}, property b, value 1. Being an
        /// iterator, the null check runs only when enumeration begins.
        /// </summary>
        public static IEnumerable<JToken> AllTokens(this JObject root)
        {
            Check.NotNull(root, nameof(root));

            var queue = new Queue<JToken>(root.Children());
            while (queue.Count > 0) {
                var token = queue.Dequeue();
                yield return token;

                foreach (var child in token) {
                    queue.Enqueue(child);
                }
            }
        }

        /// <summary>
        /// Tries each key in the order given and stops at the first match, compared ignoring case;
        /// with keys ["exp", "expires"] and an object holding "EXP", the first key wins. An empty
        /// key list gives false and a null token.
        /// </summary>
        public static bool TryFindValue(this JObject container, IEnumerable<string> keys,
            [NotNullWhen(true)] out JToken? token)
        {
            Check.NotNull(container, nameof(container));
            Check.NotNull(keys, nameof(keys));

            foreach (var key in keys) {
                if (container.TryGetValue(key, StringComparison.OrdinalIgnoreCase, out token)) {
                    return true;
                }
            }

            token = null;
            return false;
        }

        public static bool TryExtractDateTimeOffset(this JToken token, out DateTimeOffset value)
        {
            Check.NotNull(token, nameof(token));

            // Integers are read as Unix seconds and the result of Chrono.TryFromUnixTimeSeconds is
            // returned as is; a Date value may hold a DateTime or a DateTimeOffset, and both are
            // moved to UTC, with ToUniversalTime treating a DateTime of unspecified kind as local
            // time.
            switch (token.Type) {
                case JTokenType.Integer:
                    return Chrono.TryFromUnixTimeSeconds(token.ToObject<long>(), out value);
                case JTokenType.Date:
                    var obj = ((JValue) token).Value;
                    if (obj != null) {
                        value = obj is DateTimeOffset offset
                            ? offset.ToUniversalTime()
                            : ((DateTime) obj).ToUniversalTime();
                        return true;
                    }

                    break;
                default:
                    Logger.Error("Unsupported DateTimeOffset token type = {Type}", token.Type);
                    break;
            }

            // Every failure path ends here, including a Date token whose value is null, which is
            // not logged; the out value is DateTime.MinValue marked as UTC.
            value = DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc);
            return false;
        }

        public static bool TryExtractExpiration(this JToken token, out DateTimeOffset expiration)
        {
            Check.NotNull(token, nameof(token));

            // Same rules as TryExtractDateTimeOffset plus TimeSpan tokens, read as relative to
            // Chrono.UtcNow: a one-hour span gives the current time plus one hour. On failure the
            // expiration is the current time.
            switch (token.Type) {
                case JTokenType.Integer:
                    return Chrono.TryFromUnixTimeSeconds(token.ToObject<long>(), out expiration);
                case JTokenType.Date:
                    var obj = ((JValue) token).Value;
                    if (obj != null) {
                        expiration = obj is DateTimeOffset offset
                            ? offset.ToUniversalTime()
                            : ((DateTime) obj).ToUniversalTime();
                        return true;
                    }

                    break;
                case JTokenType.TimeSpan:
                    expiration = Chrono.UtcNow + (TimeSpan) ((JValue) token).Value;
                    return true;
                default:
                    Logger.Error("Unsupported Expiration token type = {Type}", token.Type);
                    break;
            }

            expiration = Chrono.UtcNow;
            return false;
        }
        
        /// <summary>
        ///     Convert a JToken to a Stream 
        /// </summary>
        /// <param name="token">A JSON Token.</param>
        /// <param name="stream">Target stream for JSON text.</param>
        /// <exception cref="ArgumentNullException">Thrown when <c>token</c> is <c>null</c></exception>
        public static void DeflateAndProtect(this JToken token, Stream stream)
        {
            Check.NotNull(token, nameof(token));

            // The StreamWriter is disposed first, flushing its text into GZip, which then writes
            // its final block; leaveOpen stops GZip from closing the protecting stream, which its
            // own using disposes last.
            using (var exposing = ObjectProtector.CreateProtectingStream(stream))
            using (var gzip = new GZipStream(exposing, CompressionLevel.Optimal, true))
            using (var writer = new StreamWriter(gzip, Encoding.UTF8)) {
                token.WriteTo(new JsonTextWriter(writer));
                exposing.Flush();
            }
        }

        public static bool TryExposeAndInflate(Stream stream, [NotNullWhen(true)] out JToken? token)
        {
            token = default;
            // Any exception from the stream layers or the parser is logged and swallowed, leaving
            // false and a null token; ExposeAndInflate below lets the same exceptions propagate.
            try {
                using (var exposing = ObjectProtector.CreateExposingStream(stream))
                using (var gzip = new GZipStream(exposing, CompressionMode.Decompress, true))
                using (var reader = new StreamReader(gzip, Encoding.UTF8)) {
                    token = JToken.ReadFrom(new JsonTextReader(reader));
                }
            }
            catch (Exception e) {
                Logger.Error(e, "TryExpose");
            }

            return token != null;
        }

        public static JToken ExposeAndInflate(Stream stream)
        {
            using (var exposing = ObjectProtector.CreateExposingStream(stream))
            using (var gzip = new GZipStream(exposing, CompressionMode.Decompress, true))
            using (var reader = new StreamReader(gzip, Encoding.UTF8)) {
                return JToken.ReadFrom(new JsonTextReader(reader));
            }
        }

        public static async Task<JToken> ExposeAndInflateAsync(Stream stream)
        {
            using (var exposing = ObjectProtector.CreateExposingStream(stream))
            using (var gzip = new GZipStream(exposing, CompressionMode.Decompress, true))
            using (var reader = new StreamReader(gzip, Encoding.UTF8)) {
                return await JToken.ReadFromAsync(new JsonTextReader(reader)).ConfigureAwait(false);
            }
        }
    }
}
