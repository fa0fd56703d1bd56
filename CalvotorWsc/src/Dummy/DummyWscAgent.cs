/*
 * Stands in for a WSC agent. Each interface call only writes a trace-level log entry with the
 * method name and its arguments, then returns an already-completed task, so nothing is registered
 * or reported anywhere. Initialized is always true and InitializedChanged is never raised, so
 * callers that wait for initialization proceed at once. The injected logger is the only state, so
 * calls may come in any order.
 */
using System;
using System.Threading.Tasks;

using Foundation.Annotations;

using Microsoft.Extensions.Logging;

namespace Calvotor.Wsc.Dummy
{
    /// <summary>
    /// A <see cref="IWscAgent"/> implementation that does nothing (but logs).
    /// </summary>
    public sealed class DummyWscAgent : IWscAgent
    {
        private readonly ILogger logger;

        /// <inheritdoc/>
        public bool Initialized => true;

        /// <inheritdoc/>
        public event EventHandler InitializedChanged;

        /// <summary>
        /// Initializes a <see cref="DummyWscAgent"/>.
        /// </summary>
        /// <param name="logger">A logger.</param>
        public DummyWscAgent(ILogger<DummyWscAgent> logger)
        {
            // The logger is checked once here because every method below writes to it.
            Check.NotNull(logger);

            this.logger = logger;
        }

        /// <inheritdoc/>
        public Task NotifyExpirationAsync(int remainingDays)
        {
            // Names are filled in via nameof, so a call with 30 logs "NotifyExpirationAsync:
            // remainingDays = 30" while keeping structured properties.
            this.logger.LogTrace("{Method}: {Parameter} = {Value}", nameof(NotifyExpirationAsync), nameof(remainingDays), remainingDays);

            // A finished task lets awaiting callers continue immediately with no work done.
            return Task.CompletedTask;
        }

        /// <inheritdoc/>
        public Task RegisterAsync(string displayName, string remediationPath)
        {
            // Both arguments are logged as name/value pairs in one entry.
            this.logger.LogTrace("{Method}: {Parameter1} = {Value1}, {Parameter2} = {Value2}", nameof(RegisterAsync), nameof(displayName), displayName, nameof(remediationPath), remediationPath);

            return Task.CompletedTask;
        }

        /// <inheritdoc/>
        public Task UnregisterAsync()
        {
            // The method takes no arguments, so a fixed message is enough.
            this.logger.LogTrace("UnregisterAsync");

            return Task.CompletedTask;
        }

        /// <inheritdoc/>
        public Task UpdateProtectionUpdateSubstatusAsync(ProductSubstatus substatus)
        {
            this.logger.LogTrace("{Method}: {Parameter} = {Value}", nameof(UpdateProtectionUpdateSubstatusAsync), nameof(substatus), substatus);

            return Task.CompletedTask;
        }

        /// <inheritdoc/>
        public Task UpdateScanSubstatusAsync(ProductSubstatus substatus)
        {
            this.logger.LogTrace("{Method}: {Parameter} = {Value}", nameof(UpdateScanSubstatusAsync), nameof(substatus), substatus);

            return Task.CompletedTask;
        }

        /// <inheritdoc/>
        public Task UpdateSettingsSubstatusAsync(ProductSubstatus substatus)
        {
            this.logger.LogTrace("{Method}: {Parameter} = {Value}", nameof(UpdateSettingsSubstatusAsync), nameof(substatus), substatus);

            return Task.CompletedTask;
        }

        /// <inheritdoc/>
        public Task UpdateStatusAsync(SecurityState state, bool upToDate)
        {
            // The state and the up-to-date flag are logged together, as passed, in one entry.
            this.logger.LogTrace("{Method}: {Parameter1} = {Value1}, {Parameter2} = {Value2}", nameof(UpdateStatusAsync), nameof(state), state, nameof(upToDate), upToDate);

            return Task.CompletedTask;
        }
    }
}
