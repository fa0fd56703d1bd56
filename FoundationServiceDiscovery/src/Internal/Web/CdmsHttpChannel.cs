/*
 * Keeps one HTTP channel pointed at a rotating list of domains, and keeps it up to date as
 * settings change. Calls through InvokeAsync run one at a time under an async lock. A failed call
 * moves the channel on to the next domain. Changes to traffic diversion, the access token or the
 * domain list reach the channel as work items on a task queue. Those items recycle the channel,
 * rebuild its parameters or change its base address. Initialize must be called after construction
 * before domain-list updates are received. A second class checks server certificates and records
 * whether an accepted chain ends in an untrusted root that matches a known certificate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Auth;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Common.Reactive;
using Foundation.Common.Security;
using Foundation.Common.Threading;
using Foundation.Common.Web;
using Nito.AsyncEx;
using NLog;
using Errors = Foundation.Common.Errors;

namespace Foundation.ServiceDiscovery.Internal.Web
{
    internal sealed class CdmsHttpChannel : ICdmsHttpChannel
    {
        private readonly ICertificateValidationContext _certificateValidationContext;
        private readonly ICdmsDomainsSource _domainsSource;
        private readonly AsyncLock _mutex;
        private readonly HttpChannel _httpChannel;
        private readonly ITaskQueue _queue;
        private readonly ITaskQueueOwnershipToken _queueOwnershipToken;
        /// <summary>
        /// Starts with the default domains. Cycle moves to the next one, and each change of value
        /// queues an update of the channel's base address.
        /// </summary>
        private readonly CyclingValueProvider<Uri> _domains;
        private readonly DisposableBag _disposables;
        /// <summary>
        /// Set to 1 by whichever dispose method runs first, with Interlocked.Exchange. Later calls
        /// to either method do nothing.
        /// </summary>
        private int _disposed;

        public CdmsHttpChannel(IValueProviderCatalog valueProviderCatalog, ICertificateValidationContext certificateValidationContext, ICdmsDomainsSource domainsSource, IHttpChannelFactory channelFactory)
        {
            Check.NotNull(valueProviderCatalog, nameof(valueProviderCatalog));
            Check.NotNull(certificateValidationContext, nameof(certificateValidationContext));
            Check.NotNull(domainsSource, nameof(domainsSource));
            Check.NotNull(channelFactory, nameof(channelFactory));

            _certificateValidationContext = certificateValidationContext;
            _domainsSource = domainsSource;
            // Handlers for value changes run as work items on this queue. Disposing the ownership
            // token tears the queue down during disposal.
            _queue = TaskQueueFactory.CreateWithLogging(nameof(CdmsHttpChannel), out _queueOwnershipToken);
            _mutex = new AsyncLock();
            _disposables = new DisposableBag(4);

            _domains = new CyclingValueProvider<Uri>(CdmsDomainsFetchService.DefaultDomains);

            var trafficDivertedValueProvider = valueProviderCatalog.Get<Bool>(ValueKeys.Connectivity.TrafficDiverted);
            // A subscription is kept only if it succeeds, so the bag ends up holding only the
            // disposables that are really active.
            if (trafficDivertedValueProvider.TryObserveValueChanged(HandleTrafficDivertedChanged, out var disposable))
            {
                _disposables.Add(disposable);
            }

            // Falls back to AuthToken.Invalid when no token is set. CreateChannelParameters turns
            // that into requests with no Authorization header.
            var accessToken = valueProviderCatalog.Get<IAuthToken>(Foundation.Tracking.KeyNames.NetworkAccessTokenKeyName, AuthToken.Invalid);
            if (accessToken.TryObserveValueChanged(HandleLastAccessTokenChanged, out disposable))
            {
                _disposables.Add(disposable);
            }

            if (_domains.TryObserveValueChanged(HandleBaseEndpointValueChanged, out disposable))
            {
                _disposables.Add(disposable);
            }

            _httpChannel = channelFactory.Create(_domains.Value, CreateChannelParameters(accessToken.Value));
        }

        /// <summary>
        /// Subscribed here rather than in the constructor, so domain updates only start once this
        /// is called. The subscription is disposed along with the other handlers.
        /// </summary>
        public void Initialize()
        {
            _disposables.Add(_domainsSource
                .DomainsObservable
                .Subscribe(OnDomainsUpdate));
        }

        public async ValueTask DisposeAsync()
        {
            if (Interlocked.Exchange(ref _disposed, 1) == 0)
            {
                _disposables.Dispose();
                // Awaits the disposal of the queue token, whereas Dispose releases it
                // synchronously.
                await _queueOwnershipToken.DisposeAsync().ConfigureAwait(false);
                _httpChannel.Dispose();
                _domains.Dispose();
            }
        }

        public void Dispose()
        {
            if (Interlocked.Exchange(ref _disposed, 1) == 0)
            {
                _disposables.Dispose();
                _queueOwnershipToken.Dispose();
                _httpChannel.Dispose();
                _domains.Dispose();
            }
        }

        public async Task<T> InvokeAsync<T>(Func<HttpChannel, CancellationToken, Task<T>> func, CancellationToken cancellationToken)
        {
            Check.NotNull(func, nameof(func));

            // Holding the lock means a request never overlaps another request or a recycle queued
            // by HandleTrafficDivertedChanged.
            using (await _mutex.LockAsync(cancellationToken).ConfigureAwait(false))
            {
                try
                {
                    return await func(_httpChannel, cancellationToken).ConfigureAwait(false);
                }
                catch
                {
                    // Every exception, including cancellation, moves to the next domain. The
                    // base-address change is queued, so a later call usually goes to the new
                    // domain. The bare throw keeps the original stack trace.
                    _domains.Cycle();
                    throw;
                }
            }
        }

        private void HandleTrafficDivertedChanged(object sender, ValueEventArgs<Bool> e)
        {
            _queue.WithOperationName(nameof(HandleTrafficDivertedChanged)).Enqueue(async () =>
            {
                // Takes the same lock as InvokeAsync, so the recycle waits for any request still
                // in flight.
                using (await _mutex.LockAsync().ConfigureAwait(false))
                {
                    await _httpChannel.Recycle(true).ConfigureAwait(false);
                }
            });
        }

        private void HandleBaseEndpointValueChanged(object sender, ValueEventArgs<Uri> e)
        {
            // Runs in queue order with the other handlers and does not take the request lock.
            _queue.WithOperationName(nameof(HandleBaseEndpointValueChanged)).Enqueue(() => _httpChannel.UpdateBaseAddress(e.Value));
        }

        private void HandleLastAccessTokenChanged(object sender, ValueEventArgs<IAuthToken> e)
        {
            _queue.WithOperationName(nameof(HandleLastAccessTokenChanged)).Enqueue(() => _httpChannel.UpdateParameters(CreateChannelParameters(e.Value)));
        }

        private ChannelParameters CreateChannelParameters(IAuthToken accessToken)
        {
            // An invalid token gives a null header. Any other token is sent under the "AUTH"
            // scheme as its string form.
            var authorizationHeader = AuthToken.Invalid.Equals(accessToken) ? null : new AuthenticationHeaderValue("AUTH", accessToken.ToString());

            return new ChannelParameters
            {
                Timeout = TimeSpan.FromSeconds(15),
                MaxPayloadSize = 128 * 1024,
                AcceptedMediaType = MediaType.Json,
                MaxIdleTime = TimeSpan.FromSeconds(5),
                CertificateValidator = _certificateValidationContext.Validate,
                AuthorizationHeader = authorizationHeader
            };
        }

        /// <summary>
        /// Replaces the set being cycled. Any resulting change of value then reaches the channel
        /// through HandleBaseEndpointValueChanged.
        /// </summary>
        private void OnDomainsUpdate(IReadOnlyCollection<Uri> e)
        {
            _domains.Assign(e);
        }
    }

    /// <summary>
    /// Wraps the default predicate built for WebConfigurationDistributionApi. It also remembers,
    /// from the latest validation, whether the chain was substituted.
    /// </summary>
    internal sealed class CertificateValidationContext : ICertificateValidationContext
    {
        private readonly Func<X509Certificate, X509Chain, SslPolicyErrors, bool> _predicate;

        public CertificateValidationContext()
        {
            _predicate = CertificateValidator.CreateDefaultPredicate(typeof(WebConfigurationDistributionApi));
        }

        public bool CertificateSubstituted
        {
            get; private set;
        }

        public bool Validate(X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            var result = _predicate(certificate, chain, errors);

            // True only when the predicate accepts the chain and the chain's root is untrusted but
            // known. A rejected chain resets the value to false.
            CertificateSubstituted = result && HasUntrustedRootCertificate(chain);

            return result;
        }

        private static bool HasUntrustedRootCertificate(X509Chain? chain)
        {
            // A null or empty chain counts as not substituted.
            if (chain != null && chain.ChainElements.Count > 0)
            {
                if (chain.ChainStatus.Any(status => status.Status == X509ChainStatusFlags.UntrustedRoot))
                {
                    // The last chain element is taken as the root.
                    var rootThumbprint = chain.ChainElements[chain.ChainElements.Count - 1].Certificate.Thumbprint;

                    // Thumbprints are compared ordinally, so a match depends on exact case.
                    if (EncryptionResource.AllCertificates.Any(x => string.Equals(x.Thumbprint, rootThumbprint, StringComparison.Ordinal)))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
