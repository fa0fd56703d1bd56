/*
 * Turns connection-health and connection-state events into user alerts: dropped traffic raises a
 * dialog offering a reconnect plus a system notification, and recovery or certain connection
 * states remove them. Initialize attaches both handlers, and either dispose path detaches them
 * before releasing the task queue. Dialog and close requests share one queue built to cancel the
 * previous item, so a later request can end a dialog still waiting for an answer. The system
 * notification is added and removed under the same key pair.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Threading;
using Foundation.Composition;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using Foundation.SystemNotifications;
using Foundation.Vpn;
using Foundation.Vpn.Diagnostics;
using NLog;
using Suite.Client.Presentation.ViewModels.Dialogs;
using Suite.Client.Vpn.Connection;

namespace Suite.Client.Vpn.Presentation.Notifications;

internal sealed class ConnectionHealthNotificationService :
    IContainerScopeService, IAsyncDisposable, IDisposable
{
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger()!;

    private readonly IConnectionHealthStatus _connectionHealthStatus;
    private readonly IMessageDialogService _messageDialogService;
    private readonly IConnectionStateInfo _connectionStateInfo;
    private readonly IConnectionService _connectionService;
    private readonly IUIThreadScheduler _mainThreadScheduler;
    private readonly IVpnSystemNotificationManager _notificationManager;
    private readonly ITaskQueue _taskQueue;
    private readonly ITaskQueueOwnershipToken _taskQueueOwnershipToken;

    public ConnectionHealthNotificationService
    (
        IConnectionHealthStatus connectionHealthStatus,
        IMessageDialogService messageDialogService,
        IConnectionStateInfo connectionStateInfo,
        IConnectionService connectionService,
        IUIThreadScheduler mainThreadScheduler,
        IVpnSystemNotificationManager notificationManager
    )
    {
        Check.NotNull(connectionHealthStatus);
        Check.NotNull(messageDialogService);
        Check.NotNull(connectionStateInfo);
        Check.NotNull(connectionService);
        Check.NotNull(mainThreadScheduler);
        Check.NotNull(notificationManager);

        _connectionHealthStatus = connectionHealthStatus;
        _messageDialogService = messageDialogService;
        _connectionStateInfo = connectionStateInfo;
        _connectionService = connectionService;
        _mainThreadScheduler = mainThreadScheduler;
        _notificationManager = notificationManager;
        // The dispose methods release the ownership token returned here. The cancel-previous
        // wrapper lets each newly enqueued operation supersede the one before it.
        _taskQueue = TaskQueueFactory
            .CreateWithLogging("Connection Health Notification", out _taskQueueOwnershipToken)
            .CreateCancelPrevious();
    }

    /// <summary>
    /// Call this once before any alert can appear. Calling it twice attaches each handler twice, so
    /// every event would enqueue two operations.
    /// </summary>
    public void Initialize()
    {
        _connectionHealthStatus.ConnectionTrafficStateChanged += OnConnectionTrafficStateChangedAsync!;
        _connectionStateInfo.StateChanged += OnConnectionStateChangedAsync!;
    }

    public async ValueTask DisposeAsync()
    {
        // Handlers are detached first, so no event can enqueue new work while the queue's owner is
        // being released.
        Unsubscribe();
        await _taskQueueOwnershipToken.DisposeAsync().ConfigureAwait(false);
    }

    public void Dispose()
    {
        Unsubscribe();
        _taskQueueOwnershipToken.Dispose();
    }

    private void Unsubscribe()
    {
        _connectionStateInfo.StateChanged -= OnConnectionStateChangedAsync!;
        _connectionHealthStatus.ConnectionTrafficStateChanged -= OnConnectionTrafficStateChangedAsync!;
    }

    private void OnConnectionTrafficStateChangedAsync(object _, ValueEventArgs<ConnectionTrafficState> e)
    {
        switch (e.Value)
        {
            case ConnectionTrafficState.TrafficInReceiveDropped:
                ShowDialog("ConnectionHealthNetworkIssueMessage");
                break;
            case ConnectionTrafficState.TrafficInTransmitDropped:
                ShowDialog("ConnectionHealthVpnIssueMessage");
                break;
            case ConnectionTrafficState.TrafficAllFine:
                CloseNotification();
                break;
            // An unknown traffic state clears the alert only when the connection is idle. In any
            // other connection state, an existing alert stays.
            case ConnectionTrafficState.Unknown:
                if (_connectionStateInfo.State == ConnectionState.Idle)
                {
                    CloseNotification();
                }

                break;
        }
    }

    /// <summary>
    /// The disconnect is awaited before connecting, so the two never overlap. If the disconnect
    /// throws, no connect is attempted.
    /// </summary>
    private async Task ReconnectAsync()
    {
        await _connectionService.DisconnectAsync(VpnConnectionReason.Reconnect).ConfigureAwait(false);
        await _connectionService.ConnectAsync(VpnConnectionReason.Reconnect).ConfigureAwait(false);
    }

    /// <summary>
    /// Idle, Connecting and Connected clear the alert. Any other state leaves both the dialog and
    /// the system notification in place.
    /// </summary>
    private void OnConnectionStateChangedAsync(object _, ValueEventArgs<ConnectionState> e)
    {
        var connectionState = e.Value;
        if (connectionState is ConnectionState.Idle or
            ConnectionState.Connecting or
            ConnectionState.Connected)
        {
            CloseNotification();
        }
    }

    private void ShowDialog(string message)
    {
        var title = "ConnectionHealthTitle";
        _taskQueue.WithOperationName("ShowDialog").EnqueueSafe(
            async cancellationToken =>
            {
                Logger.Trace(
                    CultureInfo.InvariantCulture,
                    "[{0}] show dialog. Connection state: {1}",
                    nameof(ConnectionHealthNotificationService),
                    _connectionStateInfo.State);

                // The dialog runs through the UI thread scheduler, and both calls receive the
                // queue item's token. Cancelling the item can therefore end the wait for an
                // answer.
                var result = await _mainThreadScheduler.InvokeAsync(() =>
                        _messageDialogService.ShowDialog(
                            title,
                            message,
                            (TrackingKey)"ConnectionHealth",
                            new CustomDialogButtonParameters("Reconnect", (TrackingKey)"Reconnect"),
                            new CustomDialogButtonParameters("Close", (TrackingKey)"Close"),
                            cancellationToken),
                    cancellationToken).ConfigureAwait(false);
                // Only a true result starts the reconnect. Any other result just ends this queue
                // item.
                if (result)
                {
                    await ReconnectAsync().ConfigureAwait(false);
                }
            }).ConfigureAwait(false);

        // The notification is shown immediately rather than through the queue, so it appears even
        // while an earlier dialog is pending. It uses the same message text as the dialog and the
        // key pair that CloseNotification removes.
        SystemNotificationHelper.Show(
            _notificationManager.CreateNotificationBuilder()
                .AddText(message)
                .SetKey("HealthCheck", "HealthCheckIssue"));
    }

    private void CloseNotification()
    {
        // The empty item does no work itself. Enqueuing it on the cancel-previous queue supersedes
        // a dialog still pending from ShowDialog.
        _taskQueue.WithOperationName("CloseNotification").EnqueueSafe(_ => { }).ConfigureAwait(false);

        _notificationManager.RemoveNotification(
            "HealthCheck",
            "HealthCheckIssue");
    }
}
