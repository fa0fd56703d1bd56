/*
 * Fetches IP information over HTTP from the base endpoint and recycles the HTTP channel whenever
 * network connectivity changes. Lookups and channel recycling are both enqueued on the single task
 * queue built in the constructor. Initialize must run before connectivity events are handled.
 * Dispose or DisposeAsync unsubscribes, releases the queue's ownership token, disposes the channel
 * and then the base. Lookup failures other than cancellation or disposal surface as
 * IPInformationException.
 */
using System;
using System.ComponentModel.Composition;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Threading;
using Foundation.Common.Web;
using Foundation.Composition;
using NLog;

namespace Foundation.Networking.Web
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IPInformationService))]
    [Export(typeof(IIPInformationService))]
    internal sealed class IPInformationService : IPInformationServiceBase, IInitializable
    {
        [NotNull]
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Passed in the channel parameters, so it applies to every request made on the channel.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(15);

        [NotNull]
        private readonly INetworkEvents NetworkEvents;

        [NotNull]
        private readonly HttpChannel HttpChannel;

        [NotNull]
        private readonly ITaskQueue TaskQueue;

        [NotNull]
        private readonly ITaskQueueOwnershipToken TaskQueueOwnershipToken;

        [ImportingConstructor]
        public IPInformationService(INetworkEvents networkEvents, IHttpChannelFactory channelFactory)
        {
            Check.NotNull(networkEvents);
            Check.NotNull(channelFactory);

            NetworkEvents = networkEvents;
            // One channel is created here and kept for the service's lifetime; connectivity
            // changes recycle it rather than replace it.
            HttpChannel = channelFactory.Create(BaseIpInfoEndpoint,
                new ChannelParameters { Timeout = Timeout });
            // The ownership token is filled through the ref argument, and disposing that token is
            // how this service releases the queue.
            TaskQueue = TaskQueueFactory
                .CreateWithLogging(nameof(IPInformationService))
                .CreateCancelPrevious(ref TaskQueueOwnershipToken);
        }

        public void Initialize()
        {
            NetworkEvents.ConnectivityChanged += HandleConnectivityChanged;
        }

        public override void Dispose()
        {
            // Unsubscribing first keeps a late connectivity event from enqueuing a recycle after
            // the token is released.
            NetworkEvents.ConnectivityChanged -= HandleConnectivityChanged;
            TaskQueueOwnershipToken.Dispose();

            HttpChannel.Dispose();

            base.Dispose();
        }

        public override async ValueTask DisposeAsync()
        {
            NetworkEvents.ConnectivityChanged -= HandleConnectivityChanged;
            await TaskQueueOwnershipToken.DisposeAsync().ConfigureAwait(false);
            HttpChannel.Dispose();
            await base.DisposeAsync().ConfigureAwait(false);
        }

        /// <inheritdoc />
        protected override async Task<IPInformation> RequestIPInformationAsync(CancellationToken cancellationToken)
        {
            // Lookups share the queue with channel recycling, so both go through the same queue.
            return await TaskQueue
                .WithOperationName(nameof(RequestIPInformationAsync))
                .Enqueue<IPInformation>(RequestIPInformationCoreAsync, cancellationToken)
                .ConfigureAwait(false);
        }

        private async Task<IPInformation> RequestIPInformationCoreAsync(CancellationToken token)
        {
            try
            {
                var relativeUri = CreateRelativeRequestUri();
                using var request = HttpChannel.CreateRequest(HttpMethod.Get, relativeUri);
                using var response = await request.Invoke(token).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();

                // A null deserialization result falls back to DefaultIPInformation, so success
                // never returns null.
                return await response.Deserialize<IPInformation>().ConfigureAwait(false)
                       ?? DefaultIPInformation;
            }
            catch (Exception e) when (e is not (OperationCanceledException or ObjectDisposedException))
            {
                // Cancellation and disposal are left unwrapped so callers can tell them apart from
                // real failures.
                throw new IPInformationException("Failed to retrieve IP information", e);
            }
        }

        /// <summary>
        /// Declared async void to match the event signature, so an exception escaping here is not
        /// returned to whoever raised the event.
        /// </summary>
        private async void HandleConnectivityChanged(object sender, EventArgs e)
        {
            Logger.Trace("Connectivity changed");

            await TaskQueue
                .WithOperationName(nameof(HandleConnectivityChanged))
                .EnqueueSafe(RecycleHttpChannel)
                .ConfigureAwait(false);
        }

        private Task RecycleHttpChannel()
        {
            Logger.Trace("Recycling HTTP channel");
            // Runs as queued work, not directly from the event handler.
            return HttpChannel.Recycle(true);
        }
    }
}
