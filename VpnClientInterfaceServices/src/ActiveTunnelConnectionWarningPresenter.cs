/*
 * Watches manual connect attempts for a VPN adapter that is already connected. Initialize
 * subscribes to IConnectionNotify.ManualConnecting and Dispose unsubscribes, so the handler runs
 * only between those two calls. When the detection service reports an adapter, the presenter
 * tracks a UI view event. If the adapter's name marks it as this product's own, the presenter
 * disables it through netsh. Otherwise it gives the event args a confirmation dialog task that
 * asks whether to connect anyway.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Data;
using Foundation.Sdk;
using Foundation.Tracking;
using Foundation.Vpn.Diagnostics;
using NLog;
using Vpn.Client.Infrastructure.Initialization;
using Vpn.Client.Interface.Common;
using Vpn.Client.Interface.Tracking;
using Vpn.Client.Services.Connection;
using Vpn.Client.Services.Dialogs;

namespace Vpn.Client.Interface.Services
{
    internal sealed class ActiveTunnelConnectionWarningPresenter : IInitializable, IDisposable
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly IConnectionNotify connectionNotify;
        private readonly IConfirmationDialogService confirmationDialogService;
        private readonly IConnectedVpnDetectionService anotherVpnDetectionService;
        private readonly IProductInstance productInstance;
        private readonly IMetaEventTracker eventTracker;

        public ActiveTunnelConnectionWarningPresenter(IConnectionNotify connectionNotify,
            IConfirmationDialogService confirmationDialogService,
            IConnectedVpnDetectionService anotherVpnDetectionService,
            IProductInstance productInstance,
            IMetaEventTracker eventTracker)
        {
            Check.NotNull(connectionNotify, nameof(connectionNotify));
            Check.NotNull(confirmationDialogService, nameof(confirmationDialogService));
            Check.NotNull(anotherVpnDetectionService, nameof(anotherVpnDetectionService));
            Check.NotNull(productInstance, nameof(productInstance));
            Check.NotNull(eventTracker, nameof(eventTracker));

            this.connectionNotify = connectionNotify;
            this.confirmationDialogService = confirmationDialogService;
            this.anotherVpnDetectionService = anotherVpnDetectionService;
            this.productInstance = productInstance;
            this.eventTracker = eventTracker;
        }

        /// <summary>
        /// Runs netsh with no shell and no visible window to disable the named interface. The
        /// process is started but not waited on. Any exception is logged rather than thrown, so a
        /// failure here does not reach the connect handler that called it.
        /// </summary>
        private static void DisableAdapter(NetworkInterface networkInterface)
        {
            try
            {
                Logger.Trace("DisableAdapter. [{0}: {1}]", "NetworkInterfaceName", networkInterface.Name);

                // Double quotes are removed because the name is wrapped in quotes inside the netsh
                // argument, and a quote in the name would end that argument early.
                var interfaceName = networkInterface.Name.Replace("\"", string.Empty);
                using (var process = new Process
                    {
                        StartInfo = new ProcessStartInfo("netsh", $"interface set interface \"{interfaceName}\" disabled"){UseShellExecute = false, CreateNoWindow = true, WindowStyle = ProcessWindowStyle.Hidden}
                    })
                    process.Start();
            }
            catch (Exception e)
            {
                Logger.Error(e, "DisableAdapter error. [{0}: {1}]", "NetworkInterfaceName", networkInterface.Name);
            }
        }

        public void Initialize()
        {
            connectionNotify.ManualConnecting += ConnectionNotifyOnManualConnecting;
        }

        public void Dispose()
        {
            connectionNotify.ManualConnecting -= ConnectionNotifyOnManualConnecting;
        }

        private void ConnectionNotifyOnManualConnecting(object sender, ManualConnectingEventArgs e)
        {
            // Only the first adapter the detection service enumerates is considered. If none is
            // found, the handler returns and leaves the connect attempt untouched.
            var anotherVpnNetworkInterface = anotherVpnDetectionService.EnumerateConnectedVpnProducts().FirstOrDefault();
            if (anotherVpnNetworkInterface != null)
            {
                LogViewUiEvent("ACTIVE_TUNNEL_CONNECTION_WARNING", $"{anotherVpnNetworkInterface.Name} tap-адаптер обнаружен.");
                // A name that starts with the product display name plus a hyphen, ignoring case,
                // counts as this product's own adapter. With DisplayName Foo, foo-tap matches but
                // FooTap does not. Such an adapter is disabled, the call blocks until
                // DisableAdapter returns, and no cancel task is set.
                if (anotherVpnNetworkInterface.Name.StartsWith($"{productInstance.DisplayName}-", StringComparison.CurrentCultureIgnoreCase))
                {
                    LogViewUiEvent("ACTIVE_TUNNEL_CONNECTION_WARNING", $"{anotherVpnNetworkInterface.Name} адаптер связан с текущим VPN-продуктом {productInstance.DisplayName}.");
                    Task.Run(() => DisableAdapter(anotherVpnNetworkInterface)).Wait();
                    return;
                }

                var message = string.Format(
                    CultureInfo.InvariantCulture,
                    LocalizedResources.AnotherVpn_Text,
                    anotherVpnNetworkInterface.Name,
                    productInstance.DisplayName);
                // Any other adapter leads to the dialog, whose task is passed to SetCancelTask.
                // The message fills the first placeholder of AnotherVpn_Text with the adapter name
                // and the second with the display name.
                e.SetCancelTask(
                    confirmationDialogService.ShowConfirmationDialog(
                        LocalizedResources.AnotherVpn_Title,
                        message,
                        LocalizedResources.Btn_NotConnectedInformationText,
                        LocalizedResources.AnotherVpn_ConnectAnyway));
            }
        }

        private void LogViewUiEvent(string placement, string notes)
        {
            var uiViewEvent = DataContract.Create<IUIViewEvent>();
            uiViewEvent.Placement = placement;
            uiViewEvent.Notes = notes;
            eventTracker.Track(uiViewEvent);
        }
    }
}
