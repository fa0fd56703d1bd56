/*
 * Asks the remote service for the elite status and reconciles its device limits with two local
 * values kept in the data container, so a zero from the server falls back to the local value and a
 * nonzero one replaces it. An auth-state listener resets both local values to their defaults when
 * the user is not authorized or the subscription is inactive. The listener is attached in the
 * constructor and detached in Dispose.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Common.Data.Persistence;
using Foundation.Rpc;
using Foundation.Rpc.Client;
using NLog;
using Suite.Common.Account;
using Suite.Common.Communication.Queries;

namespace Suite.Client.Account;

    internal sealed class EliteStatusService : IEliteStatusService, IDisposable
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Local device limit; starts at 0, and 0 is also the value it is reset to when
        /// authorization or the subscription is lost.
        /// </summary>
        private readonly Valuable<uint> _devMax;
        /// <summary>
        /// Local count of used devices; starts at 1 and is reset to 1 together with the limit.
        /// </summary>
        private readonly Valuable<uint> _devMaxUsed;

        private readonly IServiceManagement _serviceManagement;
        private readonly IAuthStateService _authStateService;

        public EliteStatusService(
            IServiceManagement serviceManagement, 
            IAuthStateService authStateService, 
            IDataContainer dataContainer)
        {
            Check.NotNull(dataContainer, nameof(dataContainer));
            _serviceManagement = Check.NotNull(serviceManagement, nameof(serviceManagement));
            _authStateService = Check.NotNull(authStateService, nameof(authStateService));
            // The subscription keeps this instance reachable from the auth service until Dispose
            // removes it.
            _authStateService.AuthStateChanged += HandleAuthStateChanged;

            _devMax = dataContainer.CreateValuable("EliteStatus.DevMax", 0U);
            _devMaxUsed = dataContainer.CreateValuable("EliteStatus.DevMaxUsed", 1U);
        }

        public async Task<EliteStatusInfo> GetEliteStatus()
        {
            try
            {
                // Communication failures are turned into an AuthorizationException, with the
                // original error as its inner exception.
                var eliteStatuResponse = await _serviceManagement.RequestAsync(new EliteStatusQuery()).ConfigureAwait(false);
                // Reconciliation runs before returning, so local values and the returned status
                // agree on the limits.
                HandleGetEliteStatusResponse(eliteStatuResponse.EliteStatus);
                return eliteStatuResponse.EliteStatus;
            }
            catch (ServiceCommunicationException e)
            {
                Logger.Trace(e, CultureInfo.InvariantCulture, "Getting new access data from error occurred.");
                throw new AuthorizationException("Unable to read the eliteStatus.", e);
            }
        }

        /// <summary>
        /// Unlike GetEliteStatus, the returned status is passed through without reconciling the
        /// device limits.
        /// </summary>
        public async Task<EliteStatusInfo> DeleteAccount()
        {
            try
            {
                var eliteStatuResponse = await _serviceManagement.RequestAsync(new EliteDeleteAccountQuery()).ConfigureAwait(false);
                return eliteStatuResponse.EliteStatus;
            }
            catch (ServiceCommunicationException e)
            {
                Logger.Trace(e, CultureInfo.InvariantCulture, "Getting new access data from error occurred.");
                throw new AuthorizationException("Unable to delete the Account.", e);
            }
        }

        /// <summary>
        /// Example: server DevMax 0 with local 5 puts 5 on the status; server DevMax 8 with local 5
        /// stores 8 locally. DevMaxUsed follows the same rule.
        /// </summary>
        private void HandleGetEliteStatusResponse(EliteStatusInfo eliteStatusInfo)
        {
            // Without an elite token, nothing from the server is stored, and both limits come from
            // the local values.
            if (eliteStatusInfo == EliteStatusInfo.Empty || string.IsNullOrEmpty(eliteStatusInfo.EliteToken))
            {
                eliteStatusInfo.DevMax = _devMax.Value;
                eliteStatusInfo.DevMaxUsed = _devMaxUsed.Value;
                return;
            }
            
            if (eliteStatusInfo.DevMax == 0)
            {
                // Default value from server, change it to the local used one
                eliteStatusInfo.DevMax = _devMax.Value;
            }
            else if (_devMax.Value != eliteStatusInfo.DevMax)
            {
                // Writes only on a difference, so an unchanged server value leaves the stored
                // value untouched.
                _devMax.Value = eliteStatusInfo.DevMax;
            }
            
            if (eliteStatusInfo.DevMaxUsed == 0)
            {
                // Default value from server, change it to the local used one
                eliteStatusInfo.DevMaxUsed = _devMaxUsed.Value;
            }
            else if (_devMaxUsed.Value != eliteStatusInfo.DevMaxUsed)
            {
                _devMaxUsed.Value = eliteStatusInfo.DevMaxUsed;
            }
        }

        public void Dispose()
        {
            _authStateService.AuthStateChanged -= HandleAuthStateChanged;
        }

        private void HandleAuthStateChanged(object sender, ValueEventArgs<AuthStateChangedData> e)
        {
            var currentState = e.Value.AuthState;
            // Either condition is enough to reset: being unauthorized, or being authorized without
            // an active subscription.
            if (!currentState.IsAuthorized() || !currentState.Subscription.IsActive)
            {
                _devMax.Value = 0;
                _devMaxUsed.Value = 1;
            }
        }
    }
