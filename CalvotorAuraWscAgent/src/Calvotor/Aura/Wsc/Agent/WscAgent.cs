/*
 * Sends security-status reports to a protected service as commands, giving each call its own
 * 20-second cancellation window and then calling EnsureSuccess on the returned result. Product
 * substatus and security state values are translated to their Wsc counterparts before sending, and
 * values without a mapping throw before any message goes out. Separately, the class tracks whether
 * the engine installation is Registered. Initialize subscribes to the provider's change event and
 * takes an immediate reading, Dispose unsubscribes, and each reading updates Initialized, which
 * logs and raises InitializedChanged only when the value actually flips.
 */
using Calvotor.Aura.Manager.State;
using Calvotor.Sdk.ProtectedService.Communication.Client;
using Calvotor.Sdk.ProtectedService.Communication.Commands;
using Calvotor.Wsc;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Logging;
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace Calvotor.Aura.Wsc.Agent
{
    internal sealed class WscAgent : IWscAgent, IInitializable, IDisposable
    {
        #region Fields

        /// <summary>
        /// Each send method builds a fresh CancellationTokenSource from this value, so the 20
        /// seconds start when that call begins and cover only its one message.
        /// </summary>
        private static readonly TimeSpan CommandTimeout = TimeSpan.FromSeconds(20);

        private readonly ILogger _logger;
        private readonly IProtectedServiceClient _protectedServiceClient;
        private readonly IEngineInstallationProvider _engineInstallationProvider;
        /// <summary>
        /// Backing field for Initialized; it stays false until UpdateInitialized first reads the
        /// provider state.
        /// </summary>
        private bool _initialized;

        #endregion

        #region Constructors

        public WscAgent(ILogger<WscAgent> logger, IProtectedServiceClient protectedServiceClient, IEngineInstallationProvider engineInstallationProvider)
        {
            // Null dependencies fail here, at construction, rather than at first use in Initialize
            // or a send.
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(protectedServiceClient, nameof(protectedServiceClient));
            Check.NotNull(engineInstallationProvider, nameof(engineInstallationProvider));

            _logger = logger;
            _protectedServiceClient = protectedServiceClient;
            _engineInstallationProvider = engineInstallationProvider;
        }

        #endregion

        #region Events

        // ReSharper disable once EventNeverSubscribedTo.Global
        public event EventHandler InitializedChanged;

        #endregion

        #region Properties

        public bool Initialized
        {
            get => _initialized;
            private set
            {
                // Repeated provider events reporting the same state therefore neither log nor
                // raise InitializedChanged.
                if (_initialized != value)
                {
                    _initialized = value;
                    _logger.LogDebug("{PropertyName}: {Value}", nameof(Initialized), value);
                    // The event is raised after the field is assigned, so handlers that read
                    // Initialized see the new value.
                    InitializedChanged.SafeInvoke(this, EventArgs.Empty);
                }
            }
        }
        #endregion

        #region Methods

        public void Initialize()
        {
            // The handler is subscribed before the first read, so a change arriving between the
            // two steps still triggers UpdateInitialized. The direct call covers a provider that
            // is already Registered and would raise no event.
            _engineInstallationProvider.InstallationStateChanged += EngineInstallationProviderInstallationStateChanged;
            UpdateInitialized();
        }

        public void Dispose()
        {
            // Only the handler is detached; Initialized keeps its last value, and the send methods
            // never consult it.
            _engineInstallationProvider.InstallationStateChanged -= EngineInstallationProviderInstallationStateChanged;
        }

        public async Task NotifyExpirationAsync(int remainingDays)
        {
            _logger.Trace("{RemainingDays}: {Value}", nameof(remainingDays), remainingDays);
            // The source is disposed when the method exits, whether the awaited send completes or
            // throws.
            using var cancellationTokenSource = new System.Threading.CancellationTokenSource(CommandTimeout);
            // Convert.ToUInt32 throws OverflowException for a negative count such as -1, before
            // anything is sent; 0 and positive values pass unchanged.
            var result = await _protectedServiceClient.SendMessage(new NotifyExpirationCommand(Convert.ToUInt32(remainingDays)), cancellationTokenSource.Token).ConfigureAwait(false);
            result.EnsureSuccess();
        }

        public async Task RegisterAsync(string displayName, string remediationPath)
        {
            _logger.Trace("{Method}: {DisplayName}, {RemediationPath}", nameof(RegisterAsync), displayName, remediationPath);
            using var cancellationTokenSource = new System.Threading.CancellationTokenSource(CommandTimeout);
            var result = await _protectedServiceClient.SendMessage(new RegisterCommand(displayName, remediationPath), cancellationTokenSource.Token).ConfigureAwait(false);
            result.EnsureSuccess();
        }

        public async Task UnregisterAsync()
        {
            _logger.Trace("{Value}", nameof(UnregisterAsync));
            using var cancellationTokenSource = new System.Threading.CancellationTokenSource(CommandTimeout);
            var result = await _protectedServiceClient.SendMessage(new UnregisterCommand(), cancellationTokenSource.Token).ConfigureAwait(false);
            result.EnsureSuccess();
        }

        public async Task UpdateProtectionUpdateSubstatusAsync(ProductSubstatus substatus)
        {
            _logger.Trace("{Substatus}: {Value}", nameof(substatus), substatus);
            using var cancellationTokenSource = new System.Threading.CancellationTokenSource(CommandTimeout);
            // An unmapped substatus throws ArgumentOutOfRangeException here, after the token
            // source exists but before the service is contacted, and the source is still disposed.
            var wscSubstatus = GetWscSubstatus(substatus);
            var result = await _protectedServiceClient.SendMessage(new UpdateProtectionUpdateSubstatusCommand(wscSubstatus), cancellationTokenSource.Token).ConfigureAwait(false);
            result.EnsureSuccess();
        }

        public async Task UpdateScanSubstatusAsync(ProductSubstatus substatus)
        {
            _logger.Trace("{Substatus}: {Value}", nameof(substatus), substatus);
            using var cancellationTokenSource = new System.Threading.CancellationTokenSource(CommandTimeout);
            var wscSubstatus = GetWscSubstatus(substatus);
            var result = await _protectedServiceClient.SendMessage(new UpdateScanSubstatusCommand(wscSubstatus), cancellationTokenSource.Token).ConfigureAwait(false);
            result.EnsureSuccess();
        }

        public async Task UpdateSettingsSubstatusAsync(ProductSubstatus substatus)
        {
            _logger.Trace("{Substatus}: {Value}", nameof(substatus), substatus);
            using var cancellationTokenSource = new System.Threading.CancellationTokenSource(CommandTimeout);
            var wscSubstatus = GetWscSubstatus(substatus);
            var result = await _protectedServiceClient.SendMessage(new UpdateSettingsSubstatusCommand(wscSubstatus), cancellationTokenSource.Token).ConfigureAwait(false);
            result.EnsureSuccess();
        }

        public async Task UpdateStatusAsync(SecurityState state, bool upToDate)
        {
            _logger.Trace("{Method}: {State}, {UpToDate}", nameof(UpdateStatusAsync), state, upToDate);
            using var cancellationTokenSource = new System.Threading.CancellationTokenSource(CommandTimeout);
            // upToDate is passed through as given, alongside the translated state.
            var wscSecurityState = GetWscState(state);
            var result = await _protectedServiceClient.SendMessage(new UpdateStatusCommand(wscSecurityState, upToDate), cancellationTokenSource.Token).ConfigureAwait(false);
            result.EnsureSuccess();
        }

        private static WscSecurityProductSubstatus GetWscSubstatus(ProductSubstatus substatus)
        {
            // The four named values map one-to-one, so Snoozed becomes SNOOZE. Any other value,
            // including an integer cast to the enum, reaches the discard arm and throws.
            return substatus switch
            {
                ProductSubstatus.NoAction => WscSecurityProductSubstatus.NONE,
                ProductSubstatus.ActionNeeded => WscSecurityProductSubstatus.ACTION,
                ProductSubstatus.Snoozed => WscSecurityProductSubstatus.SNOOZE,
                ProductSubstatus.Expired => WscSecurityProductSubstatus.EXPIRED,
                _ => throw new ArgumentOutOfRangeException(nameof(substatus), substatus, null)
            };
        }

        private static WscSecurityProductState GetWscState(SecurityState state)
        {
            // Off, On, Snoozed and Expired map by name; everything else throws with the offending
            // value attached.
            return state switch
            {
                SecurityState.Off => WscSecurityProductState.Off,
                SecurityState.On => WscSecurityProductState.On,
                SecurityState.Snoozed => WscSecurityProductState.Snoozed,
                SecurityState.Expired => WscSecurityProductState.Expired,
                _ => throw new ArgumentOutOfRangeException(nameof(state), state, null)
            };
        }

        /// <summary>
        /// Sender and args are ignored and the provider's current state is read again, so the
        /// outcome depends only on the state when the event is handled.
        /// </summary>
        private void EngineInstallationProviderInstallationStateChanged(object sender, EventArgs e)
        {
            UpdateInitialized();
        }

        private void UpdateInitialized()
        {
            // Only Registered counts as initialized; every other installation state sets false.
            Initialized = _engineInstallationProvider.InstallationState == EngineInstallationState.Registered;
        }

        #endregion
    }
}
