/*
 * Exposes whether quirks are active, combining the local Quirks.Instance flag with the answer from
 * a service query. Initialize starts one refresh right away and hands its task to the
 * initialization routines. It also registers the same refresh to run whenever communication is
 * invalidated. Each refresh builds a new QuirksInfo and assigns it through the property setter,
 * which raises QuirksInfoChanged only when the value differs. Dispose releases the invalidation
 * registration held in the disposable bag.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;

using Foundation;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Debugging;
using Foundation.Composition;
using Foundation.Rpc.Client;
using Foundation.Sdk.Composition.Modularity;

using NLog;

using Suite.Client.Communication;
using Suite.Common.Communication.Queries;

namespace Suite.Client.Debugging
{
    /// <summary>
    /// The default implementation of <see cref="IQuirksInfoService"/>.
    /// </summary>
    internal sealed class QuirksInfoService : IQuirksInfoService, IInitializable, IDisposable
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        private readonly IServiceManagement _serviceManagement;
        private readonly IInitializationRoutines _initializationRoutines;
        private readonly ICommunicationInvalidatedActions _communicationInvalidatedActions;
        private readonly DisposableBag _disposables = new DisposableBag(1);

        /// <summary>
        /// Holds QuirksInfo.Default until the first refresh completes.
        /// </summary>
        private QuirksInfo _quirksInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="QuirksInfoService"/> class.
        /// </summary>
        /// <param name="serviceManagement">The service management.</param>
        /// <param name="initializationRoutines">The initialization routines.</param>
        /// <param name="communicationInvalidatedActions">The actions run when the communication is invalidated.</param>
        public QuirksInfoService(
            IServiceManagement serviceManagement,
            IInitializationRoutines initializationRoutines,
            ICommunicationInvalidatedActions communicationInvalidatedActions)
        {
            _serviceManagement = Check.NotNull(serviceManagement, nameof(serviceManagement));
            _initializationRoutines = Check.NotNull(initializationRoutines, nameof(initializationRoutines));
            _communicationInvalidatedActions = Check.NotNull(communicationInvalidatedActions, nameof(communicationInvalidatedActions));

            _quirksInfo = QuirksInfo.Default;
        }

        /// <summary>
        /// Occurs when <see cref="QuirksInfo"/> changed.
        /// </summary>
        public event EventHandler<ValueEventArgs<QuirksInfo>> QuirksInfoChanged;

        /// <summary>
        /// Gets the quirks info.
        /// </summary>
        public QuirksInfo QuirksInfo
        {
            get => _quirksInfo;
            private set
            {
                // Compared with != so a refresh that yields the same information raises no event.
                if (_quirksInfo != value)
                {
                    _quirksInfo = value;

                    QuirksInfoChanged?.SafeEmit(this, _quirksInfo);
                }
            }
        }

        /// <summary>
        /// Setup the instance.
        /// </summary>
        public void Initialize()
        {
            _logger.Trace(CultureInfo.InvariantCulture, $"Registering {nameof(EnsureQuirksInfo)} as initialization callback.");
            // Task.Run starts EnsureQuirksInfo immediately; the routines receive the already
            // running task, not a callback.
            _initializationRoutines.RegisterInitializationRoutine(Task.Run(EnsureQuirksInfo));

            // Makes the service state be re-queried after the connection is re-established.
            // Keeping the registration in _disposables lets Dispose undo it.
            _disposables.Add(_communicationInvalidatedActions.RegisterRootAction(EnsureQuirksInfo));
        }

        async Task EnsureQuirksInfo()
        {
            // The first flag comes from the local process; only the second needs the service round
            // trip.
            bool isDebug = Quirks.Instance.IsEnabled;
            bool isEnabled = await IsQuirksEnabledOnService().ConfigureAwait(false);

            QuirksInfo = new QuirksInfo(isDebug, isEnabled);
        }

        async Task<bool> IsQuirksEnabledOnService()
        {
            var query = new IsServiceQuirksEnabledQuery();

            try
            {
                // The request goes through service management; if the service cannot be reached it
                // throws ServiceCommunicationException.
                var response = await _serviceManagement.RequestAsync<IsServiceQuirksEnabledResponse>(query).ConfigureAwait(false);

                return response.IsEnabled;
            }
            catch (ServiceCommunicationException)
            {
                // ignored
            }

            // A communication failure is reported as "not enabled on the service". Other
            // exceptions propagate out of EnsureQuirksInfo, and QuirksInfo keeps its previous
            // value.
            return false;
        }

        /// <summary>
        /// Disposes the resources of the instance.
        /// </summary>
        public void Dispose()
        {
            // Disposes the invalidation-action registration so later invalidations no longer
            // trigger a refresh.
            _disposables.Dispose();
        }
    }
}
