using System.Threading.Tasks;
using Calvotor.Common.Communication.Commands;
using Foundation.Annotations;
using Foundation.Rpc;
using Foundation.Rpc.Server;

namespace Calvotor.Wsc.Communication
{
    /// <summary>
    /// Takes the Security Center's action requests that the remediation program sends over RPC.
    /// </summary>
    internal sealed class WscCommandHandler : Handler<Command, WscCommand>, ICommandHandler
    {
        private readonly WscCommandRouter _router;

        public WscCommandHandler(WscCommandRouter router)
        {
            Check.NotNull(router, nameof(router));

            _router = router;
        }

        public Task HandleAsync(Command command, ICallerIdentity callerIdentity)
        {
            _router.Route(AsHandleable(command).ActionType);
            return Task.CompletedTask;
        }
    }
}
