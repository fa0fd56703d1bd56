/*
 * Extension helpers for an RPC caller identity: one maps it to the suite's ClientIdentity by its
 * Id, the other blocks elevated commands for non-admin callers.
 */
using Foundation.Annotations;
using Foundation.Rpc;
using Foundation.Rpc.Server;
using Suite.Common.Communication;

namespace Suite.Service.Communication.Handlers;

public static class CallerIdentityExtensions
{
    public static ClientIdentity ToClientIdentity(this ICallerIdentity callerIdentity)
    {
        Check.NotNull(callerIdentity, nameof(callerIdentity));

        return new ClientIdentity(callerIdentity.Id);
    }

    public static void ThrowIfNotAuthorizedToExecute(this ICallerIdentity callerIdentity, Command command)
    {
        Check.NotNull(callerIdentity, nameof(callerIdentity));
        Check.NotNull(command, nameof(command));

        // Inherit is false, so only an ElevatedAttribute on the command's own type counts. A
        // command without it passes for any caller, and the fault names the command type.
        if (command.GetType().IsDefined(typeof(ElevatedAttribute), false) && !callerIdentity.IsAdmin())
        {
            throw FaultFactory.CreateFaultException(command.GetType().Name, FaultMessages.UnauthorizedCallerFault, new Common.Communication.Faults.UnauthorizedCallerFault());
        }
    }
}
