/*
 * Handles VpnLocationData arriving in a workflow by connecting to its location, disconnecting
 * first whenever the connection is not in the Disconnected state.
 */
using Foundation.Annotations;
using Suite.Client.Vpn.Connection;
using System;
using System.Threading.Tasks;
using Foundation.Common;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;

namespace Suite.Client.Vpn.Presentation.Workflows
{
    internal class VpnLocationDataAcceptor : IWorkflowDataAcceptor<VpnLocationData>
    {
        public VpnLocationDataAcceptor([NotNull] IConnectionService connectionService,
                                       [NotNull] IConnectionStateInfo connectionStateInfo)
        {
            Check.NotNull(connectionService, nameof(connectionService));
            Check.NotNull(connectionStateInfo, nameof(connectionStateInfo));

            _connectionService    = connectionService;
            _connectionStateInfo = connectionStateInfo;
        }

        /// <summary>
        /// Both calls share one user-triggered reason, and the workflow navigator is not used. Any
        /// state other than Disconnected, not only Connected, is torn down first. For example, a
        /// session connected to one location is disconnected before ConnectAsync is called with
        /// data.Location.
        /// </summary>
        public async Task AcceptAsync(VpnLocationData data, IWorkflowNavigator workflowNavigator)
        {
            var reason = new Reason("ConnectPage", Reason.ReasonTrigger.User);

            if (_connectionStateInfo.State != ConnectionState.Disconnected)
            {
                await _connectionService.DisconnectAsync(reason).ConfigureAwait(false);
            }

            await _connectionService.ConnectAsync(data.Location, reason).ConfigureAwait(false);
        }

        private readonly IConnectionService _connectionService;

        private readonly IConnectionStateInfo _connectionStateInfo;
    }
}
