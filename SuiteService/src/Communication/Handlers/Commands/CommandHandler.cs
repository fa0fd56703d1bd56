/*
 * Base for command handlers that checks the caller is allowed to run the command, then casts it to
 * its concrete type and passes it to the subclass's typed handler.
 */
using System.Threading.Tasks;
using Foundation.Rpc; 
using Foundation.Rpc.Server;

namespace Suite.Service.Communication.Handlers.Commands
{
    public abstract class CommandHandler<TDerived> : Handler<Command, TDerived>, ICommandHandler
        where TDerived : Command
    {
        public async Task HandleAsync(Command command, ICallerIdentity callerIdentity)
        {
            callerIdentity.ThrowIfNotAuthorizedToExecute(command);
            var derived = AsHandleable(command);
            await HandleAsync(derived, callerIdentity).ConfigureAwait(false);
        }        
        
        protected abstract Task HandleAsync(TDerived command, ICallerIdentity callerIdentity);
    }
}
