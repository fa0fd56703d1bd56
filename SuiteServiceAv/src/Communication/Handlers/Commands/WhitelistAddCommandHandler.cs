/*
 * Handles a whitelist-add command by passing the command's Element to the whitelist, and finishes
 * synchronously.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Commands;
using Suite.Service.Communication.Handlers.Commands;

namespace Suite.Service.Av.Communication.Handlers.Commands
{
    internal sealed class WhitelistAddCommandHandler : CommandHandler<WhitelistAddCommand>
    {
        private readonly IWhitelist _whitelist;

        public WhitelistAddCommandHandler(IWhitelist whitelist)
        {
            Check.NotNull(whitelist, nameof(whitelist));

            _whitelist = whitelist;
        }

        protected override Task HandleAsync(WhitelistAddCommand command, ICallerIdentity callerIdentity)
        {
            // Duplicate or invalid elements are not checked here; Add decides how to treat them.
            _whitelist.Add(command.Element);

            return Task.CompletedTask;
        }
    }
}
