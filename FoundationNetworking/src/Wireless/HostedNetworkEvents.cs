/*
 * Splits hosted-network notifications by concrete type onto three typed events: peer-state,
 * radio-state and network-state changes. Notifications that are not hosted-network notifications
 * are ignored, while an unrecognised hosted-network subtype throws.
 */
using System;

using Foundation.Common;
using Foundation.Common.Networking.Wireless.Notification;
using Foundation.Common.Networking.Wireless.Notification.HostedNetwork;

namespace Foundation.Networking.Wireless
{
    internal sealed class HostedNetworkEvents : WirelessEventsBase, IHostedNetworkEvents
    {
        public event ValueEventHandler<HostedNetworkRadioStateChangedNotification> HostedNetworkRadioStateChanged;

        public event ValueEventHandler<HostedNetworkPeerStateChangedNotification> PeerStateChanged;

        public event ValueEventHandler<HostedNetworkStateChangedNotification> StateChanged;

        public HostedNetworkEvents(IWlanService wlanService) : base(wlanService) { }

        protected override void HandleNotificationArrived(object sender, ValueEventArgs<WlanNotification> e)
        {
            // Notifications that are not hosted-network notifications fail the outer check and are
            // dropped without error.
            var hnwkNotification = e.Value as HostedNetworkNotification;

            if (hnwkNotification != null)
            {
                // Checks run in the order peer, radio, then state; each match emits once and
                // returns, so later casts are never tried after a match.
                var peerStateChanged = hnwkNotification as HostedNetworkPeerStateChangedNotification;

                if (peerStateChanged != null)
                {
                    base.Emit(PeerStateChanged, peerStateChanged);
                    return;
                }

                var radioStateChanged = hnwkNotification as HostedNetworkRadioStateChangedNotification;
                if (radioStateChanged != null)
                {
                    base.Emit(HostedNetworkRadioStateChanged, radioStateChanged);
                    return;
                }

                var stateChanged = hnwkNotification as HostedNetworkStateChangedNotification;
                if (stateChanged != null)
                {
                    base.Emit(StateChanged, stateChanged);
                    return;
                }

                // Reached only by a HostedNetworkNotification subtype that none of the three casts
                // accepts; the message formats the notification object itself through its
                // ToString.
                throw new NotImplementedException(string.Format("There is no handler for the type:'{0}'", hnwkNotification));
            }
        }
    }
}
