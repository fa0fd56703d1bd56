/*
 * Returns the whitelisted USB data from GetWhitelistedUSBFromEngine inside an AttachedUSBResponse.
 * It reads neither the query's contents nor the caller identity.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Rpc;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Queries;

namespace Suite.Service.Av.Communication.Handlers.Queries
{
    internal sealed class WhitelistedUsbQueryHandler : Handler<Query, WhitelistedUsbQuery>, IQueryHandler
    {
        private readonly IUsbManager _usbManager;

        public WhitelistedUsbQueryHandler(IUsbManager usbManager)
        {
            Check.NotNull(usbManager, nameof(usbManager));
            _usbManager = usbManager;
        }

        public Task<Response> HandleAsync(Query query, ICallerIdentity callerIdentity)
        {
            // Each query makes a new read and builds a new response. The handler caches nothing
            // between calls.
            var response =
                new AttachedUSBResponse(_usbManager.GetWhitelistedUSBFromEngine());

            return Task.FromResult<Response>(response);
        }
    }
}
