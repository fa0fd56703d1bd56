/*
 * Declares a sealed command and query handler component whose name is the empty string; everything
 * else comes from its base.
 */
using Foundation.Composition;
using Foundation.Rpc.Server.Communication.Handlers.Callbacks;
using Foundation.Rpc.Server.Communication.Handlers.Commands;

namespace Foundation.Rpc.Server.Communication
{
    internal sealed class CommunicationComponent : CommandQueryHandlersComponent
    {
        protected override string ComponentName => string.Empty;
    }
}
