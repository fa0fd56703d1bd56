/*
 * Answers the unfiltered attached-USB query by putting the value from
 * GetUnfilteredAttachedUsbsCountAsync into an AttachedUSBDrivesCountResponse.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Rpc;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Queries;

namespace Suite.Service.Av.Communication.Handlers.Queries
{
    internal class UnfilteredAttachedUsbsCountQueryHandler : Handler<Query, UnfilteredAttachedUSBQuery>, IQueryHandler
    {
        private readonly IUsbManager _usbManager;

        public UnfilteredAttachedUsbsCountQueryHandler(IUsbManager usbManager)
        {
            Check.NotNull(usbManager, nameof(usbManager));
            _usbManager = usbManager;
        }

        public Task<Response> HandleAsync(Query query, ICallerIdentity callerIdentity)
        {
            // The manager's return value goes straight into the response constructor with no
            // await. Task.FromResult then hands back an already-completed task typed as the base
            // Response.
            var response =
                new AttachedUSBDrivesCountResponse(_usbManager.GetUnfilteredAttachedUsbsCountAsync());

            return Task.FromResult<Response>(response);
        }
    }
}
