/*
 * Returns the USB settings read by GetUsbSettingFromEngine, wrapped in a UsbManagerResponse. The
 * query's contents are not read.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Rpc;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Queries;

namespace Suite.Service.Av.Communication.Handlers.Queries
{
    internal sealed class UsbManagerQueryHandler : Handler<Query, UsbManagerQuery>, IQueryHandler
    {
        private readonly IUsbManager _usbManager;

        public UsbManagerQueryHandler(IUsbManager usbManager)
        {
            Check.NotNull(usbManager, nameof(usbManager));
            _usbManager = usbManager;
        }

        public Task<Response> HandleAsync(Query query, ICallerIdentity callerIdentity)
        {
            // The read is synchronous, so the result is complete before Task.FromResult wraps it.
            // The upcast keeps the Response return type.
            var response =
                new UsbManagerResponse(_usbManager.GetUsbSettingFromEngine());

            return Task.FromResult<Response>(response);
        }
    }
}
