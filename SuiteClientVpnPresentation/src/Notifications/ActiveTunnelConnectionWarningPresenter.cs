/*
 * Warns the user, when a manual VPN connection starts, that another VPN product's network
 * interface is already connected. The presenter subscribes to the ManualConnecting event in
 * Initialize and detaches in Dispose, so those two calls bracket its active life. On each event it
 * asks the detection service for connected VPN products. For the first one found, it formats a
 * message from that interface's name and this product's display name, shows a two-button dialog,
 * and passes the dialog's result to the event arguments as a cancel task.
 */
namespace Suite.Client.Vpn.Presentation.Notifications;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Sdk;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using Foundation.Vpn.Diagnostics;
using SG9KiyIbtdgGDf12qr;
using Suite.Client.Presentation.ViewModels.Dialogs;
using Suite.Client.Vpn.Connection;
using System;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

#nullable enable

internal sealed class ActiveTunnelConnectionWarningPresenter : IContainerScopeService, IDisposable {
    //region Fields

    private readonly IConnectionNotify _connectionNotify;
    private readonly IMessageDialogService _messageDialogService;
    private readonly IAnotherVpnDetectionService _anotherVpnDetectionService;
    private readonly IProductInstance _productInstance;

    //endregion

    //region Constructors

    public ActiveTunnelConnectionWarningPresenter(IConnectionNotify connectionNotify,
        IMessageDialogService messageDialogService, IAnotherVpnDetectionService anotherVpnDetectionService,
        IProductInstance productInstance) {
        j3AmrhgkCleVTGdEwA.TKW1L3mlUyvXmg29jA.HMGLACIIPPNEBMOMGKHEJLPLEKNEKFLAKHJF();
        // Each dependency is checked with Check.NotNull before any field is set.
        Check.NotNull(connectionNotify, z2jc63fLkugS1X8Q9N.tE1kD1vbB(717940737 ^ 717945715));
        Check.NotNull(messageDialogService, z2jc63fLkugS1X8Q9N.tE1kD1vbB(-328855846 ^ -328852148));
        Check.NotNull(anotherVpnDetectionService, z2jc63fLkugS1X8Q9N.tE1kD1vbB(-1695375833 ^ -1695379995));
        Check.NotNull(productInstance, z2jc63fLkugS1X8Q9N.tE1kD1vbB(1543157774 ^ 1543154676));
        _connectionNotify = connectionNotify;
        _messageDialogService = messageDialogService;
        _anotherVpnDetectionService = anotherVpnDetectionService;
        _productInstance = productInstance;
    }

    //endregion

    //region IContainerScopeService members

    public void Initialize() {
        // Calling Initialize twice adds the handler twice, so one event would show two dialogs.
        _connectionNotify.ManualConnecting +=
            OnManualConnecting;
    }

    //endregion

    //region IDisposable members

    public void Dispose() {
        // Removing the handler here stops the notifier from calling into a disposed presenter;
        // each call removes only one subscription.
        _connectionNotify.ManualConnecting -=
            OnManualConnecting;
    }

    //endregion

    //region Private members

    private void OnManualConnecting(object? e, ManualConnectingEventArgs o) {
        // Only the first detected product is reported, and null means none is connected.
        NetworkInterface? networkInterface =
            _anotherVpnDetectionService.EnumerateConnectedVpnProducts().FirstOrDefault();
        if (networkInterface!=null) {
            // The adapter name and the display name are the format's first and second arguments.
            string message = string.Format(CultureInfo.InvariantCulture,
                z2jc63fLkugS1X8Q9N.tE1kD1vbB(1543157774 ^ 1543154706), networkInterface.Name,
                _productInstance.DisplayName);
            // ShowDialog is called right away, inside the handler, and its return value goes in as
            // an already completed task. When no other VPN is found, SetCancelTask is never
            // called.
            o.SetCancelTask(
                Task.FromResult(
                    _messageDialogService.ShowDialog(
                        z2jc63fLkugS1X8Q9N.tE1kD1vbB(-1297163009 >> 5 ^ -40541203), message,
                        (TrackingKey)z2jc63fLkugS1X8Q9N.tE1kD1vbB(1332273063 ^ 1332267679), new CustomDialogButtonParameters(
                            z2jc63fLkugS1X8Q9N.tE1kD1vbB(-2110696521 << 6 ^ -1940588390), (TrackingKey)z2jc63fLkugS1X8Q9N.tE1kD1vbB(-2001706121 ^ -2001701347)),
                        new CustomDialogButtonParameters(
                            z2jc63fLkugS1X8Q9N.tE1kD1vbB(2007547879 ^ 2007542373),
                            (TrackingKey)z2jc63fLkugS1X8Q9N.tE1kD1vbB(1331456746 ^ 1331461960)))));
        }
    }

    //endregion
}
