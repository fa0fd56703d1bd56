/*
 * Gives the AV communication component its name by reusing the shared
 * AvCommunication.ComponentName constant, so the handler wiring inherited from
 * CommandQueryHandlersComponent is keyed by that same name.
 */
using Calvotor.Aura;
using Foundation.Bcl;
using Foundation.Rpc;
using Foundation.Rpc.Server;
using Foundation.Tracking;
using Suite.Common.Av.Communication;
using Suite.Service.Av.Communication.Handlers.Queries;
using Suite.Service.Av.History;
using Suite.Service.Av.Settings;
using Foundation.Composition;
using Microsoft.Extensions.Logging;

namespace Suite.Service.Av.Communication;

internal sealed class AvCommunicationComponent : CommandQueryHandlersComponent
{
    /// <inheritdoc />
    protected override string ComponentName => Suite.Common.Av.Communication.AvCommunication.ComponentName;
}
