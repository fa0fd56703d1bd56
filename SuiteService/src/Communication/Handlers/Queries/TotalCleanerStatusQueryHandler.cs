/*
 * Answers a Total Cleaner status query from the Elite backend. An enrolled caller gets the current
 * status; otherwise the backend is asked to enroll. The synchronous backend calls run on
 * thread-pool tasks, and the resulting pair becomes the response.
 */
using System;
using System.Threading.Tasks;
using Foundation.AuraPlatform.Auth.Elite;
using Foundation.Annotations;
using Foundation.Rpc.Server;
using Suite.Common.Account;
using Suite.Common.Communication.Queries;
using Foundation.Rpc;

namespace Suite.Service.Communication.Handlers.Queries
{
    internal sealed class TotalCleanerStatusQueryHandler : Handler<Query, TotalCleanerStatusQuery>, IQueryHandler
    {
        private readonly IEliteBackend _eliteBackend;

        public TotalCleanerStatusQueryHandler(IEliteBackend eliteBackend)
            : base()
        {
            _eliteBackend = Check.NotNull(eliteBackend, nameof(eliteBackend));
        }

        public async Task<Response> HandleAsync(Query query, ICallerIdentity callerIdentity)
        {
            var command = AsHandleable(query);
            // If IsEnrolled is true, the handler calls TotalCleanerStatus; if it is false, it
            // calls TotalCleanerEnroll. Both return the same bool and string pair.
            var tcStatus = command.IsEnrolled
                ? await Task.Run(TotalCleanerStatus).ConfigureAwait(false)
                : await Task.Run(TotalCleanerEnroll).ConfigureAwait(false);
            
            // A null tuple from the backend yields a status of false with an empty string, so the
            // response is never built from null.
            return tcStatus != null
                ? new TotalCleanerStatusResponse(new TotalCleanerStatus(tcStatus.Item1, tcStatus.Item2))
                : new TotalCleanerStatusResponse(new TotalCleanerStatus(false, string.Empty));
        }

        private Tuple<bool, string> TotalCleanerStatus()
        {
            return _eliteBackend.TotalCleanerStatus();
        }

        private Tuple<bool, string> TotalCleanerEnroll()
        {
            return _eliteBackend.TotalCleanerEnroll();
        }
    }
}
