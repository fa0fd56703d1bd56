/*
 * Lists the antivirus products that Windows Security Center reports, making sure its service is
 * running first. If the service is stopped, the code starts it and waits up to a minute for the
 * shared state provider's change event to report it running. Each product is logged and mapped as
 * the caller pulls it. Once enumeration ends, the service is stopped again only if this call was
 * the one that started it.
 */
#region

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Extensions;
using Foundation.Common.SecurityCenter;
using Foundation.Installer.Common.Logging;
using Newtonsoft.Json;

#endregion

namespace Foundation.Installer.Common.SystemInfo.SecurityCenter
{
    /// <summary>
    /// Gets an enumerable of a list of known installed Antiviruses using COM from WSC - Windows Security Center
    /// </summary>
    internal sealed class ComAntivirusSoftwareEnumerator : IAntivirusSoftwareEnumerator
    {
        private readonly ILogger _logger;
        private readonly IWscServiceStateProvider _wscServiceStateProvider;

        /// <summary>
        /// Both arguments must be non-null; the state provider is only used here, not disposed.
        /// </summary>
        public ComAntivirusSoftwareEnumerator(ILogger logger, IWscServiceStateProvider wscServiceStateProvider)
        {
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(wscServiceStateProvider, nameof(wscServiceStateProvider));

            _logger = logger;
            _wscServiceStateProvider = wscServiceStateProvider;
        }

        public async IAsyncEnumerable<AntivirusProduct> Enumerate()
        {
            // A service that never reports running ends the wait after a minute.
            using var startTimeout = new CancellationTokenSource(TimeSpan.FromMinutes(1));
            // True only when this call had to start the service; on timeout the exception leaves
            // before the try, so nothing is stopped.
            bool restoreRunningState = await EnsureSecurityServiceRunning(startTimeout.Token)
                .ConfigureAwait(false);
            try
            {
                // Products are read lazily, so the finally block runs only once the caller
                // finishes or disposes the async enumeration.
                IEnumerator<SecurityProduct> enumerator = SecurityCenterHelper.EnumerateSecurityProducts(SecurityProductType.Antivirus);
                using (enumerator)
                {
                    while (enumerator.MoveNext())
                    {
                        SecurityProduct current = enumerator.Current;

                        _logger.Log("Item found - Security Provider info -> {0}", JsonConvert.SerializeObject(current));

                        yield return Map(current);
                    }
                }
            }
            finally
            {
                // Returns the service to the stopped state it was found in; a service that was
                // already running is left running.
                if (restoreRunningState)
                {
                    SecurityCenterHelper.StopSecurityCenterService();
                }
            }
        }

        private static AntivirusProduct Map(SecurityProduct value)
        {
            // IsTurnedOn is true when the ON flag is among the reported state flags;
            // RemediationPath is what callers may match against other sources.
            return new AntivirusProduct
            {
                Id = value.InstanceGuid,
                IsTurnedOn = value.ProductState.State.HasFlags(WscSecurityProviderState.WSC_SECURITY_PROVIDER_STATE_ON),
                Name = value.DisplayName,
                RemediationPath = value.PathToSignedReportingExe
            };
        }

        private async Task<bool> EnsureSecurityServiceRunning(CancellationToken cancellationToken)
        {
            using ManualResetEventSlim finishEvent = new(false);

            bool wasAlreadyRunning = _wscServiceStateProvider.IsRunning;
            // Subscribed before the start request so a running report raised while starting is not
            // missed.
            _wscServiceStateProvider.IsRunningChanged += OnIsRunningChanged;
            try
            {
                if (wasAlreadyRunning)
                {
                    _logger.Log("WSC service is already running");
                    finishEvent.Set();
                }
                else
                {
                    _logger.Log("WSC service is not running, attempting to start it...");
                    SecurityCenterHelper.StartSecurityCenterService();
                }
                
                // The blocking wait runs on a pool thread so the caller's thread stays free. It
                // returns once a running state has been reported, or throws when the token ends it.
                await Task.Run(() => finishEvent.Wait(cancellationToken), cancellationToken)
                          .ConfigureAwait(false);
                _logger.Log("WSC service confirmed running");
                // For example, a service found stopped and then started yields true, asking
                // Enumerate to stop it afterwards.
                return !wasAlreadyRunning;
            }
            catch (OperationCanceledException)
            {
                _logger.Log("Timed out waiting for WSC service to start.");
                throw;
            }
            finally
            {
                // Always unsubscribed so the handler cannot touch the event after it is disposed
                // on return.
                _wscServiceStateProvider.IsRunningChanged -= OnIsRunningChanged;
            }

            void OnIsRunningChanged(object? sender, ValueEventArgs<bool> e)
            {
                // Reports of a stopped state are ignored, and the wait continues until running or
                // timeout.
                if (e.Value)
                {
                    finishEvent.Set();
                }
            }
        }
    }
}
