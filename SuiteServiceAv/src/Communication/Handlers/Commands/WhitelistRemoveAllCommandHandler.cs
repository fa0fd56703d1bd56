/*
 * Handles a command that clears the whole whitelist; nothing in the command itself is read.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Commands;
using Suite.Service.Communication.Handlers.Commands;

namespace Suite.Service.Av.Communication.Handlers.Commands
{
    internal sealed class WhitelistRemoveAllCommandHandler : CommandHandler<WhitelistRemoveAllCommand>
    {
        private readonly IWhitelist _whitelist;

        public WhitelistRemoveAllCommandHandler(IWhitelist whitelist)
        {
            Check.NotNull(whitelist, nameof(whitelist));

            _whitelist = whitelist;
        }

        protected override Task HandleAsync(WhitelistRemoveAllCommand command, ICallerIdentity callerIdentity)
        {
            // Runs once per command even when the whitelist is already empty, and the caller
            // identity is not consulted first.
            _whitelist.RemoveAll();

            return Task.CompletedTask;
        }
    }
}
