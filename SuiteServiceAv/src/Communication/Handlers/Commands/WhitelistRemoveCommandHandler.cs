/*
 * Handles a whitelist-remove command by passing the command's Element to the whitelist's Remove,
 * and finishes synchronously.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Commands;
using Suite.Service.Communication.Handlers.Commands;

namespace Suite.Service.Av.Communication.Handlers.Commands
{
    internal sealed class WhitelistRemoveCommandHandler : CommandHandler<WhitelistRemoveCommand>
    {
        private readonly IWhitelist _whitelist;

        public WhitelistRemoveCommandHandler(IWhitelist whitelist)
        {
            Check.NotNull(whitelist, nameof(whitelist));

            _whitelist = whitelist;
        }

        protected override Task HandleAsync(WhitelistRemoveCommand command, ICallerIdentity callerIdentity)
        {
            // No lookup is done first, so Remove decides what happens when Element is not in the
            // whitelist.
            _whitelist.Remove(command.Element);

            return Task.CompletedTask;
        }
    }
}
