using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Common.Threading;
using Foundation.Composition;
using Foundation.Vpn;
using Foundation.Vpn.Auto;
using Foundation.Vpn.Auto.Connect;
using Foundation.Vpn.Auto.Disconnect;
using Foundation.Vpn.Auto.Reconnect;
using Foundation.Vpn.Auto.Triggers;
using Suite.Service.Vpn.Connection;

namespace Suite.Service.Vpn.AutoConnectDisconnect
{
    /// <summary>
    /// Asks the conditions whenever a trigger fires and connects or disconnects the VPN as the first
    /// one that agrees says; the checks run one at a time, in the order the triggers fired.
    /// </summary>
    internal sealed class VpnAutoConnectDisconnectService : IContainerScopeService, IDisposable
    {
        private readonly IEnumerable<IVpnAutoConnectDisconnectTrigger> _triggers;
        private readonly IEnumerable<IVpnAutoConnectCondition> _connectConditions;
        private readonly IEnumerable<IVpnAutoReconnectCondition> _reconnectConditions;
        private readonly IEnumerable<IVpnAutoDisconnectCondition> _disconnectConditions;
        private readonly IAutoConnectPropertiesProvider _autoConnectProperties;
        private readonly IVpnConnectionService _vpnConnectionService;
        private readonly IVpnStateInfo _vpnStateInfo;
        private readonly IValueProvider<string> _vpnLocation;
        private readonly ITaskQueue _taskQueue;
        private readonly ITaskQueueOwnershipToken _taskQueueOwnership;

        public VpnAutoConnectDisconnectService(
            IEnumerable<IVpnAutoConnectDisconnectTrigger> triggers,
            IEnumerable<IVpnAutoConnectCondition> connectConditions,
            IEnumerable<IVpnAutoReconnectCondition> reconnectConditions,
            IEnumerable<IVpnAutoDisconnectCondition> disconnectConditions,
            IAutoConnectPropertiesProvider autoConnectProperties,
            IVpnConnectionService vpnConnectionService,
            IVpnStateInfo vpnStateInfo,
            IValueProviderCatalog valueProviderCatalog)
        {
            _triggers = Check.NotNull(triggers, nameof(triggers));
            _connectConditions = Check.NotNull(connectConditions, nameof(connectConditions));
            _reconnectConditions = Check.NotNull(reconnectConditions, nameof(reconnectConditions));
            _disconnectConditions = Check.NotNull(disconnectConditions, nameof(disconnectConditions));
            _autoConnectProperties = Check.NotNull(autoConnectProperties, nameof(autoConnectProperties));
            _vpnConnectionService = Check.NotNull(vpnConnectionService, nameof(vpnConnectionService));
            _vpnStateInfo = Check.NotNull(vpnStateInfo, nameof(vpnStateInfo));
            _vpnLocation = Check.NotNull(valueProviderCatalog, nameof(valueProviderCatalog)).Get<string>(SettingKeys.VpnSettingKeys.VpnLocation);
            // Every trigger's check goes through this one queue; the ownership token is what
            // Dispose uses to shut it down.
            _taskQueue = TaskQueueFactory.CreateWithLogging(nameof(VpnAutoConnectDisconnectService), out _taskQueueOwnership);
        }

        public void Initialize()
        {
            // Handlers are attached before each trigger starts, so a trigger that fires while it
            // starts is not lost.
            foreach (var trigger in _triggers)
            {
                trigger.TriggerAutoConnectDisconnect += OnTriggerAutoConnectDisconnect;
                trigger.Initialize();
            }
        }

        public void Dispose()
        {
            foreach (var trigger in _triggers)
            {
                trigger.Cleanup();
                trigger.TriggerAutoConnectDisconnect -= OnTriggerAutoConnectDisconnect;
            }

            // Released after every trigger is detached, so no further trigger reaches the queue.
            _taskQueueOwnership.Dispose();
        }

        private void OnTriggerAutoConnectDisconnect(object? sender, TriggerConnectDisconnectEventArgs e)
        {
            // The handler returns at once; the operation is named after the source, and VPN state
            // is read when the check runs, not when the trigger fired.
            _ = _taskQueue.WithOperationName(e.Source.ToString()).Enqueue(() => CheckAsync(e.Source));
        }

        private async Task CheckAsync(VpnAutoConnectDisconnectTriggerSource source)
        {
            // Read at check time, so turning it off makes checks already queued do nothing.
            if (!_autoConnectProperties.IsEnabled)
            {
                return;
            }

            // States other than Disconnected and Connected leave the VPN as it is.
            switch (_vpnStateInfo.State)
            {
                case VpnState.Disconnected:
                    // Select is lazy: connect conditions are asked in order and stop at the first
                    // agreeing one; reconnect conditions are asked only when none agrees.
                    var connect = FirstAgreeing(_connectConditions.Select(x => x.CanConnect(source)))
                        ?? FirstAgreeing(_reconnectConditions.Select(x => x.CanReconnect(source)));
                    if (connect != null)
                    {
                        // The location is read now, at connect time, and the agreeing condition's
                        // reason is passed on.
                        await _vpnConnectionService.ConnectAsync(_vpnLocation.Value, connect.Reason).ConfigureAwait(false);
                    }

                    break;
                case VpnState.Connected:
                    var disconnect = FirstAgreeing(_disconnectConditions.Select(x => x.CanDisconnect(source)));
                    if (disconnect != null)
                    {
                        await _vpnConnectionService.DisconnectAsync(disconnect.Reason).ConfigureAwait(false);
                    }

                    break;
            }
        }

        /// <summary>
        /// Null when no result agrees or there are none; the first agreeing result in enumeration
        /// order wins.
        /// </summary>
        private static ConditionResult? FirstAgreeing(IEnumerable<ConditionResult> results)
        {
            return results.FirstOrDefault(x => x.Result);
        }
    }
}
