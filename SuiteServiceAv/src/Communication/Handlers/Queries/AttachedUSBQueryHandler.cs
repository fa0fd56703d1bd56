/*
 * Answers an AttachedUSBQuery by asking the USB manager for the attached-USB data from the engine
 * and wrapping it in an AttachedUSBResponse.
 */
using System.Threading.Tasks;
using Suite.Common.Av.Communication.Queries;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Rpc;
using Foundation.Rpc.Server;
using Suite.Common.Av;

namespace Suite.Service.Av.Communication.Handlers.Queries;

internal sealed class AttachedUSBQueryHandler : Handler<Query, AttachedUSBQuery>, IQueryHandler
{
    private readonly IUsbManager m_usbManager;

    public AttachedUSBQueryHandler(IUsbManager usbManager)
    {
        // Rejecting a null manager here means HandleAsync can dereference m_usbManager without a
        // check.
        Check.NotNull(usbManager, nameof(usbManager));
        m_usbManager = usbManager;
    }

    /// <inheritdoc />
    public Task<Response> HandleAsync(Query query, ICallerIdentity callerIdentity)
    {
        // The work is synchronous, so the result is wrapped in a completed task; neither the
        // query's contents nor the caller identity affects the answer.
        return Task.FromResult<Response>(new AttachedUSBResponse(m_usbManager.GetAttachedUSBFromEngine()));
    }
}
