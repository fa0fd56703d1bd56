/*
 * Handles the connect command by passing its location and reason to the connection service and
 * turning known failures into a FaultException that carries a VpnConnectionFault. HandleAsync
 * unpacks the command, ConnectAsync makes the call and maps exceptions, and CreateFaultException
 * builds the fault to throw.
 */
using System.ServiceModel;
using System.Threading.Tasks;
using Foundation.Common;
using Foundation.Rpc;
using Foundation.Rpc.Server;
using Foundation.Vpn;

using Foundation.Annotations;

using Suite.Common.Vpn;
using Suite.Common.Vpn.Communication.Commands;
using Suite.Common.Vpn.Communication.Faults;
using Suite.Service.Vpn.Connection;

namespace Suite.Service.Vpn.Communication.Handlers.Commands
{
    /// <summary>
    /// Handler for the <see cref="VpnConnectCommand"/>
    /// </summary>
    internal sealed class VpnConnectCommandHandler : Handler<Command, VpnConnectCommand>, ICommandHandler
    {
        private readonly IVpnConnectionService _vpnConnectionService;

        /// <summary>
        /// Initializes a new instance of the <see cref="VpnConnectCommandHandler"/> class.
        /// </summary>
        /// <param name="vpnConnectionService">The VPN connection service.</param>
        public VpnConnectCommandHandler(IVpnConnectionService vpnConnectionService)
        {
            Check.NotNull(vpnConnectionService, nameof(vpnConnectionService));
            _vpnConnectionService = vpnConnectionService;
        }

        /// <inheritdoc />
        public async Task HandleAsync(Command command, ICallerIdentity callerIdentity)
        {
            var vpnConnectCommand = AsHandleable(command);
            await ConnectAsync(vpnConnectCommand.Location, vpnConnectCommand.Reason)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Each caught exception is rethrown as a fault that keeps its message and adds a
        /// ConnectionFailedReason; exceptions of any other type pass through unchanged.
        /// </summary>
        private async Task ConnectAsync(string location, Reason reason)
        {
            try
            {
                await _vpnConnectionService.ConnectAsync(location, reason)
                    .ConfigureAwait(false);
            }
            catch (System.OperationCanceledException e)
            {
                // TaskCanceledException derives from OperationCanceledException, so it is also
                // reported here as UserCanceled.
                throw CreateFaultException(e.Message, ConnectionFailedReason.UserCanceled);
            }
            catch (VpnAdapterException e)
            {
                // Adapter errors get a specific reason, which ConnectionErrorHelper picks from the
                // exception itself.
                throw CreateFaultException(e.Message, ConnectionErrorHelper.GetConnectionFailedStateByException(e));
            }
            catch (VpnException e)
            {
                // All other VPN errors are reported as a generic ConnectionFailed.
                throw CreateFaultException(e.Message, ConnectionFailedReason.ConnectionFailed);
            }
            catch (System.InvalidOperationException e)
            {
                // An InvalidOperationException is reported with the Unknown reason.
                throw CreateFaultException(e.Message, ConnectionFailedReason.Unknown);
            }
        }

        /// <summary>
        /// Returns the exception instead of throwing it, so each catch clause's throw statement
        /// visibly ends that path.
        /// </summary>
        private static FaultException CreateFaultException(string message, ConnectionFailedReason faultType)
        {
            return FaultFactory.CreateFaultException(Faults.OperationFailedDueTo, message, new VpnConnectionFault() { FaultType = faultType });
        }
    }
}
