/*
 * Reacts to kill switch activation callbacks by showing an error alert and publishing a system
 * notification. Initialize subscribes to KillSwitchActivatedCallback through the callback
 * observable and keeps the subscription in disposeList. Dispose disposes and clears that list, so
 * callbacks stop after Dispose. Each callback first shows the alert, using the reconnect wording
 * when the session ended for a reconnect, and then publishes the notification through the Prism
 * event aggregator.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Foundation.Annotations;
using Foundation.Common.Reactive;
using Foundation.Rpc.Client;
using Foundation.Sdk;
using Foundation.Vpn;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using Vpn.Client.Infrastructure.Initialization;
using Vpn.Client.Interface.Common;
using Vpn.Client.Interface.Events;
using Vpn.Client.Interface.Events.MainWindow;
using Vpn.Client.Services.Dialogs;
using Vpn.Common.Rpc.Callbacks;

namespace Vpn.Client.Interface.Services
{
    internal sealed class KillSwitchActivatedNotifier : IInitializable, IDisposable
    {
        private readonly ICallbackObservable callbackObservable;
        private readonly IAlertService alertService;
        private readonly IEventAggregator eventAggregator;
        private readonly IProductInstance productInstance;
        /// <summary>
        /// Holds the subscriptions made in Initialize. It is cleared after disposal, so a second
        /// Dispose call finds nothing to dispose.
        /// </summary>
        private readonly List<IDisposable> disposeList;

        public KillSwitchActivatedNotifier(ICallbackObservable callbackObservable, IAlertService alertService, IEventAggregator eventAggregator, IProductInstance product)
        {
            Check.NotNull(callbackObservable, nameof(callbackObservable));
            Check.NotNull(alertService, nameof(alertService));
            Check.NotNull(eventAggregator, nameof(eventAggregator));
            Check.NotNull(product, nameof(product));

            this.callbackObservable = callbackObservable;
            this.alertService = alertService;
            this.eventAggregator = eventAggregator;
            productInstance = product;

            disposeList = new List<IDisposable>();
        }

        public void Initialize()
        {
            disposeList.Add(callbackObservable.GetObservable<KillSwitchActivatedCallback>()
                .Subscribe(OnKillSwitchActivatedCallback));
        }

        public void Dispose()
        {
            disposeList.ForEach(disposable => disposable.Dispose());
            disposeList.Clear();
        }

        private void OnKillSwitchActivatedCallback(KillSwitchActivatedCallback callback)
        {
            // Only VpnConnectionReason.Reconnect selects the during-reconnect text; every other
            // termination reason uses the plain activated text.
            ShowAlert(callback.SessionTerminationReason == VpnConnectionReason.Reconnect);
            ShowWindowsNotification();
        }

        private void ShowAlert(bool isDuringReconnect)
        {
            var message = isDuringReconnect
                ? LocalizedResources.KillSwitchDuringReconnect_Text
                : LocalizedResources.KillSwitchActivated_Text;

            // The chosen text is formatted with the product display name under the current
            // culture. After the alert, ShowAndActivateMainWindowEvent is published with no
            // payload.
            alertService.ShowError(
                string.Format(CultureInfo.CurrentCulture, message, productInstance.DisplayName),
                "KillSwitchActivatedNotifier.ShowAlert");

            eventAggregator.GetEvent<ShowAndActivateMainWindowEvent>().Publish();
        }

        private void ShowWindowsNotification()
        {
            // The title takes the display name through string.Format, while the description is
            // used as is. The notification is delivered by publishing SystemNotificationEvent.
            var notification = new Notification
            {
                Title = string.Format(CultureInfo.CurrentCulture, LocalizedResources.TrayNotification_KillSwitchActivatedTitle, productInstance.DisplayName),
                Content = LocalizedResources.TrayNotification_KillSwitchActivatedDescription
            };
            eventAggregator.GetEvent<SystemNotificationEvent>().Publish(notification);
        }
    }
}
