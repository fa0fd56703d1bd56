/*
 * Reads and deletes the threat history kept by the background service by sending a
 * ThreatsHistoryQuery or a ThreatHistoryDeleteCommand through the injected IServiceManagement,
 * which is set once in the constructor. Both calls let a ServiceCommunicationException reach the
 * caller.
 */
namespace Suite.Client.Av.Internal
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Foundation.Annotations;
    using Foundation.Common;
    using Foundation.Rpc;
    using Foundation.Rpc.Client;
    using Suite.Common.Av.Communication;
    using Suite.Common.Av.Communication.Commands;
    using Suite.Common.Av.Communication.Queries;

    internal sealed class ThreatHistoryService : NotifyPropertyChanged, IThreatHistoryService
    {
        private readonly IServiceManagement serviceManagement;

        public ThreatHistoryService(IServiceManagement serviceManagement)
        {
            Check.NotNull(serviceManagement, nameof(serviceManagement));

            this.serviceManagement = serviceManagement;
        }

        public async Task<ThreatsHistoryResponse> GetThreatHistoryAsync()
        {
            try
            {
                return await serviceManagement.RequestAsync(new ThreatsHistoryQuery(false)).ConfigureAwait(false);
            }
            catch (ServiceCommunicationException)
            {
                // The bare throw rethrows the same exception object with its original stack trace,
                // so callers must handle communication failures themselves.
                throw;
            }
        }

        public async Task DeleteThreatHistoryAsync(IEnumerable<ThreatItemInfo> threatItemInfos)
        {
            try
            {
                // The sequence is passed to the command as given, with no null or empty check
                // here.
                await serviceManagement.ExecuteAsync(new ThreatHistoryDeleteCommand(threatItemInfos)).ConfigureAwait(false);
            }
            catch (ServiceCommunicationException)
            {
                throw;
            }
        }
    }
}
