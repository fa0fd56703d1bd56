/*
 * Builds one error report in Sentry's envelope format and posts it over HTTP. TrackErrorAsync
 * creates a fresh event id, then gathers an envelope header, an event item made from the exception
 * chain plus release, device, user and optional extra data, and one item per attachment file. Each
 * item is already encoded as an item-header line, a newline and its payload. GetEnvelopeBytes
 * joins all parts with newlines, and SendEnvelope posts the result to the server's envelope
 * endpoint. The id is returned only after the server answers with a success status.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Extensions;
using Foundation.Common.IO;
using Foundation.Common.Time;
using Foundation.ErrorTracking.Dto;
using Foundation.ErrorTracking.Sentry.Model;
using Foundation.ServiceDiscovery;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using Exception = Foundation.ErrorTracking.Sentry.Model.Exception;

namespace Foundation.ErrorTracking.Sentry
{
    internal sealed class SentryErrorTracker : IErrorTracker
    {
        static readonly Encoding Utf8 = Encoding.UTF8;
        /// <summary>
        /// Envelope lines are separated by this single UTF-8 byte.
        /// </summary>
        static readonly byte[] NewLineBytes = Utf8.GetBytes('\n'.ToString());

        readonly ICalendarTimeService _calendarTimeService;
        readonly ISentrySecret _secret;
        readonly ISentryRelease _release;
        readonly ISentryDevice _device;
        readonly ISentryUser _user;

        public SentryErrorTracker([NotNull] ISentrySecret secret, [NotNull] ICalendarTimeService calendarTimeService,
            [NotNull] ISentryRelease release, [NotNull] ISentryDevice device, [NotNull] ISentryUser user)
        {
            Check.NotNull(calendarTimeService, nameof(calendarTimeService));
            Check.NotNull(secret, nameof(secret));
            Check.NotNull(release, nameof(release));
            Check.NotNull(device, nameof(device));
            Check.NotNull(user, nameof(user));

            _calendarTimeService = calendarTimeService;
            _secret = secret;
            _release = release;
            _device = device;
            _user = user;
        }

        #region IErrorTracker Members

        public async Task<Guid> TrackErrorAsync(ExceptionInfo exception, bool fatal, IEnumerable<IFileInfo> attachments,
            IReadOnlyDictionary<string, object> properties)
        {
            Check.NotNull(exception, nameof(exception));

            // The id is generated here, written into the envelope header and returned, so the
            // caller can match its own records to the report.
            var eventId = Guid.NewGuid();

            // The envelope header must come first and the event item second. Attachment items
            // follow in the order the sequence yields them.
            var data = new List<object> {GetHeader(eventId), GetExceptionData(exception, fatal, properties)};

            // Files are read one after another, not in parallel, so each file's contents sit in
            // memory until the envelope is sent.
            foreach (var file in attachments)
            {
                var attachment = await GetAttachment(file).ConfigureAwait(fatal);

                data.Add(attachment);
            }

            var envelope = GetEnvelopeBytes(data.ToArray());

            // A send failure, including a non-success status, surfaces as an exception, so no id
            // is returned for a report that was not accepted.
            await SendEnvelope(envelope).ConfigureAwait(false);

            return eventId;
        }

        #endregion

        #region Utilities

        static string GetJson(object e) => JsonConvert.SerializeObject(e);

        static byte[] GetBytes(string e) => Utf8.GetBytes(e);

        static byte[] GetEnvelopeBytes(object[] e)
        {
            // Each item contributes two parts: its bytes and a newline.
            var list = new List<byte[]>(e.Length * 2);

            foreach (var item in e)
            {
                // Byte arrays pass through unchanged and everything else is JSON-serialized. For
                // example, { header, payload bytes } becomes the header JSON, a newline, then the
                // payload as is.
                var bytes = item is byte[] raw ? raw : Utf8.GetBytes(GetJson(item));

                list.Add(bytes);
                list.Add(NewLineBytes);
            }

            // Drops only the final newline: three items give six parts, and taking five yields
            // "a\nb\nc". An empty input gives Take(-1), which yields nothing, so the result is an
            // empty array.
            var nonEmpty = list.Take(list.Count - 1);

            return nonEmpty.SelectMany(x => x).ToArray();
        }

        static async Task<byte[]> GetAttachment(IFileInfo file)
        {
            using (var stream = file.OpenAsyncRead(FileShare.Read))
            using (var raw = MemoryStreamManager.GetStream(Convert.ToInt32(stream.Length)))
            {
                await stream.CopyToAsync(raw).ConfigureAwait(false);

                var bytes = raw.ToArray();
                // Length is the byte count of the file content, not its character count.
                var info = new Attachment {FileName = file.Name, Length = bytes.Length};

                // Returns "item header\ncontent" as one block. The outer join in TrackErrorAsync
                // then adds the newline that separates it from the next item.
                return GetEnvelopeBytes(new object[] {info, bytes});
            }
        }

        #endregion

        #region Data

        static Os GetOs() => new Os {Description = RuntimeInformation.OSDescription};

        static Runtime GetRuntime() => new Runtime {Description = RuntimeInformation.FrameworkDescription};

        static Exception[] GetExceptions(ExceptionInfo e)
        {
            var list = new List<Exception>();

            Next(e, ref list);

            // Next records a node before its inner exceptions, and reversing that order puts the
            // outermost exception last. For example, A with inner B and C is collected as A, B, C
            // and sent as C, B, A.
            return list.Reverse<Exception>().ToArray();

            static void Next(ExceptionInfo exception, ref List<Exception> list)
            {
                list.Add(exception.ToException());

                if (exception.InnerExceptions != null)
                {
                    foreach (var inner in exception.InnerExceptions)
                        Next(inner, ref list);
                }
            }
        }

        User GetUser() => new User {Id = _user.UserId, Email = _user.Email};

        Model.App GetApp() => new Model.App {DeviceHash = _device.DeviceHash};

        Device GetDevice() => new Device
        {
            Name = _device.Name, Model = _device.Model,
            Manufacturer = _device.Manufacturer,
            ScreenResolution = _device.ScreenResolution
        };

        /// <summary>
        /// The server the reports go to: the platform backend setting points it at that server
        /// instead of the secret's address.
        /// </summary>
        Uri Server => PlatformBackendSetting.TryGetUrl(out var backendUrl) ? backendUrl : new Uri("https://" + _secret.Address + "/");

        /// <summary>
        /// The Dsn is rebuilt from the same server and secret parts that SendEnvelope uses for its
        /// URL and auth header, so those three must stay in agreement. The "N" format gives 32 hex
        /// digits with no hyphens.
        /// </summary>
        Header GetHeader(Guid eventId)
        {
            var server = Server;
            return new Header
            {
                EventId = eventId.ToString("N"),
                Dsn = server.Scheme + "://" + _secret.DsnPublicKey + "@" + server.Authority + server.AbsolutePath + _secret.ProjectId,
                SentAt = _calendarTimeService.GetCurrent().UtcDateTime.ToString("O", CultureInfo.InvariantCulture)
            };
        }

        /// <summary>
        /// o picks the level: true gives "fatal" and false gives "error".
        /// </summary>
        byte[] GetExceptionData(ExceptionInfo e, bool o, IReadOnlyDictionary<string, object> properties)
        {
            var payload = new Dictionary<string, object>
            {
                {"message", e.Message},
                {"level", o ? "fatal" : "error"},
                {"platform", "csharp"},
                {"release", $"{_release.ProjectName}@{_release.Version}"},
                {"environment", _release.Environment}
            };

            var contexts = new Dictionary<string, object>()
            {
                {"os", GetOs()},
                {"app", GetApp()},
                {"runtime", GetRuntime()},
                {"device", GetDevice()}
            };

            payload.Add("contexts", contexts);
            payload.Add("exception", GetExceptions(e));
            payload.Add("user", GetUser());

            // "extra" is included only when at least one property was passed.
            if (properties.Any())
                payload.Add("extra", properties);

            // Length is measured on the UTF-8 bytes, so characters that take several bytes are
            // counted correctly.
            var raw = GetBytes(GetJson(payload));
            var info = new Event {Length = raw.Length};

            return GetEnvelopeBytes(new object[] {info, raw});
        }

        #endregion

        async Task SendEnvelope(byte[] envelope)
        {
            // A new handler and client are created for each report and disposed of once the
            // request completes.
            using (var handler = new HttpClientHandler())
            {
                handler.AutomaticDecompression =
                    System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate;

                using (var client = new HttpClient(handler))
                using (var content = new ByteArrayContent(envelope))
                {
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/x-sentry-envelope");

                    var requestUri = new Uri(Server, "api/" + _secret.ProjectId + "/envelope/");

                    using (var requester = new HttpRequestMessage(HttpMethod.Post, requestUri))
                    {
                        requester.Content = content;

                        // The auth header carries only the DSN public key, the same key embedded
                        // in the envelope header's Dsn.
                        var value = "Sentry sentry_key=" + _secret.DsnPublicKey;

                        requester.Headers.Add("X-Sentry-Auth", value);

                        var response = await client.SendAsync(requester).ConfigureAwait(false);

                        response.EnsureSuccessStatusCode();
                    }
                }
            }
        }
    }
}
