/*
 * Reports whether the process-wide quirks switch is on, reading Quirks.Instance.IsEnabled fresh on
 * each query and returning an already completed task.
 */
using Foundation.Common.Debugging;
using Foundation.Rpc;
using Foundation.Rpc.Server;
using Suite.Common.Communication.Queries;
using System.Threading.Tasks;

namespace Suite.Service.Communication.Handlers.Queries
{
    internal sealed class IsServiceQuirksEnabledQueryHandler : Handler<Query, IsServiceQuirksEnabledQuery>, IQueryHandler
    {
        public Task<Response> HandleAsync(Query query, ICallerIdentity callerIdentity)
        {
            IsServiceQuirksEnabledResponse response = new IsServiceQuirksEnabledResponse(Quirks.Instance.IsEnabled);
            return Task.FromResult<Response>(response);
        }
    }
}
