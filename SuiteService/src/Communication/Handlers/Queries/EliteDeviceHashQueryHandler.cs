/*
 * Returns the device hash from the elite backend, fetching it on the thread pool and wrapping the
 * string unchanged in an EliteDeviceHashResponse.
 */
using Foundation.AuraPlatform.Auth.Elite;
using Foundation.Rpc;
using Foundation.Rpc.Server;
using Suite.Common.Communication.Queries;
using System.Threading.Tasks;

namespace Suite.Service.Communication.Handlers.Queries
{
    internal sealed class EliteDeviceHashQueryHandler : Handler<Query, EliteDeviceHashQuery>, IQueryHandler
    {
        public EliteDeviceHashQueryHandler(IEliteBackend eliteBackend)
        {
            _eliteBackend = eliteBackend;
        }

        public async Task<Response> HandleAsync(Query query, ICallerIdentity callerIdentity)
        {
            // Ensure longer running tasks won't affect the caller and vice versa
            string hash = await Task.Run(GetDeviceHash).ConfigureAwait(false);
            // ConfigureAwait(false) above lets this line run on any thread, since nothing here
            // depends on the caller's context.
            return new EliteDeviceHashResponse(hash);
        }

        private string GetDeviceHash() => _eliteBackend.DeviceHash();

        private readonly IEliteBackend _eliteBackend;
    }
}
