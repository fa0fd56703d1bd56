/*
 * Posts serialized logs to a fixed HTTP endpoint. The constructor rejects an empty app secret or
 * install id, optionally subscribes to a boolean value provider from the catalog, and builds an
 * inner channel rooted at BaseUri. SendLogsAsync wraps the log list in one container, serializes
 * it and passes the text to SendAsync, which posts it with both ids as headers, traces the JSON
 * reply and then checks the status. A change of the observed value recycles the inner channel, and
 * Dispose releases the subscription and then the channel.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Common.Web;
using Foundation.ErrorTracking.AppCenter.Model;
using Foundation.ErrorTracking.AppCenter.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;

namespace Foundation.ErrorTracking.AppCenter
{
    internal sealed class AppCenterHttpChannel : IAppCenterHttpChannel, IDisposable
    {
        private static readonly Uri BaseUri;

        private static readonly Uri LogsUri;

        private static readonly global::NLog.ILogger Logger;

        private readonly IAppCenterSecret _appCenterSecret;

        private readonly IInstallIdProvider _installIdProvider;

        private readonly Foundation.Common.Web.HttpChannel _channel;

        private readonly IDisposable _subscription;

        /// <summary>
        /// Runs once before the type is first used; the protocol assignment changes
        /// ServicePointManager for the whole process, not only for this channel.
        /// </summary>
        static AppCenterHttpChannel()
        {
            BaseUri = new Uri("", UriKind.Absolute);
            LogsUri = new Uri("", UriKind.Relative);
            Logger = LogManager.GetCurrentClassLogger();
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        }

        public AppCenterHttpChannel([NotNull] IAppCenterSecret appCenterSecret, [NotNull] IInstallIdProvider installIdProvider, [NotNull] IValueProviderCatalog valueProviderCatalog, [NotNull] IHttpChannelFactory channelFactory)
        {
            Check.NotNull(appCenterSecret, "");
            Check.NotNull(installIdProvider, "");
            Check.NotNull(valueProviderCatalog, "");
            Check.NotNull(channelFactory, "");

            _appCenterSecret = appCenterSecret;
            _installIdProvider = installIdProvider;

            // Both ids go into the headers of every request, so an empty Guid is rejected before
            // any channel is built.
            if (_appCenterSecret.AppSecret == Guid.Empty)
            {
                throw new InvalidOperationException("");
            }

            if (_installIdProvider.InstallId == Guid.Empty)
            {
                throw new InvalidOperationException("");
            }

            IValueProvider<Bool> provider;
            // When the catalog has no such provider, _subscription stays null, which is why
            // Dispose uses ?. on it.
            if (valueProviderCatalog.TryGet<Bool>("", out provider))
            {
                provider.TryObserveValueChanged(new EventHandler<ValueEventArgs<Bool>>(OnValueChanged), out _subscription);
            }

            // Payload size is set to int.MaxValue, the largest value the field can hold.
            var parameters = new ChannelParameters
            {
                AcceptedMediaType = new MediaTypeWithQualityHeaderValue("") { CharSet = "" },
                MaxPayloadSize = int.MaxValue
            };

            _channel = channelFactory.Create(BaseUri, parameters);
        }

        public async Task SendAsync(string content)
        {
            Logger.Trace("");

            using (var httpContent = new StringContent(content, Encoding.UTF8))
            using (var request = _channel.CreateRequest(HttpMethod.Post, LogsUri, httpContent)
                .WithHeader("", _appCenterSecret.AppSecret.ToString())
                .WithHeader("", _installIdProvider.InstallId.ToString()))
            {
                request.InflateTimeout(TimeSpan.FromSeconds(60));

                using (var response = await request.Invoke(default(CancellationToken)).ConfigureAwait(false))
                {
                    // The body is read and traced before the status check, so an error reply is
                    // still written to the log before the check throws.
                    JToken json = await response.ReadAsJson().ConfigureAwait(false);
                    Logger.Trace(CultureInfo.InvariantCulture, "", "", json);
                    response.EnsureSuccessStatusCode();
                }
            }
        }

        /// <summary>
        /// Every log is sent at once, whatever the priority.
        /// </summary>
        public Task SendLogsAsync(ChannelPriority priority, IList<Log> logs)
        {
            Check.NotNull(logs, nameof(logs));

            return SendAsync(LogSerializer.Serialize(new LogContainer(logs)));
        }

        public void Dispose()
        {
            // The subscription is released first, so a value change can no longer trigger a
            // recycle while the channel is being disposed.
            _subscription?.Dispose();
            _channel.Dispose();
        }

        private async void OnValueChanged([CanBeNull] object sender, [NotNull] ValueEventArgs<Bool> args)
        {
            // Any change recycles the channel; the new value in args is never inspected.
            await _channel.Recycle(true).ConfigureAwait(false);
        }

        [Conditional("DEBUG")]
        private void TraceContent(string content)
        {
            Logger.Trace("", "", content);
        }
    }
}
