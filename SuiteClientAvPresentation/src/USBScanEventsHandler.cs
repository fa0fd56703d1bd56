/*
 * Turns USB callbacks from the callback observable into desktop notifications, and turns presses
 * of those notifications into USB scans that either start now or are scheduled when another
 * on-demand scan is running. The constructor subscribes to the callbacks at once, but notification
 * presses and scan starts are only handled after Initialize hooks those events, and Dispose
 * unhooks them and ends the subscription. The _initialized flag is shared state: the first
 * callback after construction only raises IsUsbAttached and flips the flag, and later callbacks
 * drive the notifications. When a scan started for the USB reason begins, the antivirus workflow
 * is opened on the UI thread.
 */
using Calvotor.Abstractions.OnDemandScan;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Reactive;
using Foundation.Composition;
using Foundation.Composition.Lifetimes;
using Foundation.Rpc.Client;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Foundation.SystemNotifications;
using Microsoft.Extensions.Logging;
using Suite.Client.Av.Presentation.Properties;
using Suite.Client.Av.Presentation.Workflows.Main;
using Suite.Client.Communication;
using Suite.Client.Presentation.Workflows;
using Suite.Common.Av;
using Suite.Common.Av.Communication;
using Suite.Common.Av.Communication.Callbacks;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Suite.Client.Av.Presentation
{
    internal class USBScanEventsHandler : IContainerScopeService, IDisposable, IUSBScanEventsHandler
    {
        private readonly IScanEvents _scanEvents;
        private readonly IScanControls _scanControl;
        private readonly ILogger _logger;
        private readonly IFactory<IAntivirusWorkflow> _antivirusWorkflowFactory;
        private readonly IWorkflowManager _workflowManager;
        private readonly IUIThreadScheduler _dispatcherScheduler;
        private readonly IScanScheduler _scanScheduler;
        private readonly IAntivirusStatusInfo _antivirusStatusInfo;
        private readonly ISystemNotificationManager _systemNotificationManager;
        private readonly ICallbackObservable _callbackObservable;
        private readonly ICommunicationInvalidatedActions _communicationInvalidatedActions;
        /// <summary>
        /// Holds the USB callback subscription made in the constructor; disposing it stops further
        /// calls to ProcessUsbMessage.
        /// </summary>
        private readonly DisposableBag _disposables;
        private readonly IScanSettings _scanSettings;
        /// <summary>
        /// False until the first USB callback arrives. That first callback is logged and raises
        /// IsUsbAttached but shows no notification. Dispose sets it back to false.
        /// </summary>
        private bool _initialized;

        /// <summary>
        /// Raised for every USB callback, including the first one and cancel ones, before any of
        /// the filtering in ProcessUsbMessage.
        /// </summary>
        public event EventHandler IsUsbAttached;

        public USBScanEventsHandler(
          [NotNull] IScanEvents scanEvents,
          [NotNull] ILogger<USBScanEventsHandler> logger,
          [NotNull] IScanScheduler scanScheduler,
          [NotNull] IScanControls scanControl,
          [NotNull] IFactory<IAntivirusWorkflow> antivirusWorkflowFactory,
          [NotNull] IAntivirusStatusInfo antivirusStatusInfo,
          [NotNull] IWorkflowManager workflowManager,
          [NotNull] IUIThreadScheduler dispatcherScheduler,
          [NotNull] ICallbackObservable callbackObservable,
          [NotNull] ISystemNotificationManager systemNotificationManager,
          [NotNull] ICommunicationInvalidatedActions communicationInvalidatedActions,
          [NotNull] IScanSettings scanSettings)
        {
            this._disposables = new DisposableBag(1);
            this._scanEvents = Check.NotNull<IScanEvents>(scanEvents, "scanEvents");
            this._antivirusWorkflowFactory = Check.NotNull<IFactory<IAntivirusWorkflow>>(antivirusWorkflowFactory, "antivirusWorkflowFactory");
            this._workflowManager = Check.NotNull<IWorkflowManager>(workflowManager, "workflowManager");
            this._dispatcherScheduler = Check.NotNull<IUIThreadScheduler>(dispatcherScheduler, "dispatcherScheduler");
            this._systemNotificationManager = Check.NotNull<ISystemNotificationManager>(systemNotificationManager, "systemNotificationManager");
            this._scanControl = Check.NotNull<IScanControls>(scanControl, "scanControl");
            this._antivirusStatusInfo = Check.NotNull<IAntivirusStatusInfo>(antivirusStatusInfo, "antivirusStatusInfo");
            this._callbackObservable = Check.NotNull<ICallbackObservable>(callbackObservable, "callbackObservable");
            this._scanScheduler = Check.NotNull<IScanScheduler>(scanScheduler, "scanScheduler");
            this._logger = Check.NotNull<ILogger<USBScanEventsHandler>>(logger, "logger");
            this._communicationInvalidatedActions = Check.NotNull<ICommunicationInvalidatedActions>(communicationInvalidatedActions, "communicationInvalidatedActions");
            this._initialized = false;
            this._scanSettings = Check.NotNull<IScanSettings>(scanSettings, "scanSettings");
            // The subscription starts here rather than in Initialize, so callbacks can arrive
            // before the activation and scan-start handlers are attached.
            System.IObservable<USBScanCallback> USBScanCallbacks = callbackObservable.GetObservable<USBScanCallback>();
            this._disposables.Add(USBScanCallbacks.Subscribe<USBScanCallback>(new Action<USBScanCallback>(this.ProcessUsbMessage)));
        }

        /// <summary>
        /// Must run before notification presses or scan starts are acted on. Each call adds both
        /// handlers again, and Dispose removes one of each.
        /// </summary>
        public void Initialize()
        {
            this._systemNotificationManager.OnActivated += new EventHandler<SystemNotificationActivatedEventArgs>(this.OnNotificationActivated);
            this._scanEvents.Started += new EventHandler<ScanEventArgs>(this.OnStarted);
        }

        private void ProcessUsbMessage(USBScanCallback e)
        {
            LoggerExtensions.LogInformation(this._logger, "Received USBScanCallback: {0}", new object[1]
            {
                (object) e
            });
            // Copying the delegate to a local keeps a handler that unsubscribes between the null
            // check and the call from causing a null invocation.
            EventHandler isUsbAttached = this.IsUsbAttached;
            if (isUsbAttached != null)
                isUsbAttached((object)this, EventArgs.Empty);
            if (!this._initialized)
            {
                this._initialized = true;
                LoggerExtensions.LogInformation(this._logger, "Don't respond to notifications when initializing", Array.Empty<object>());
            }
            else
            {
                // A cancel callback is dropped here, so it shows no notification and needs no
                // drive.
                if (e.Items != null && e.Items.USBAction == USBScanActionStatus.USBScanCancel)
                    return;
                if (e.Items != null)
                {
                    string drive = e.Items.Drive;
                    LoggerExtensions.LogInformation(this._logger, "Processing driver {drive}", new object[1]
                    {
                        (object) drive
                    });
                    // For drive "E:", the scan button carries the arguments {action:
                    // CreateUSBScanAction, driverLetter: E:}, which OnNotificationActivated later
                    // reads back to start the scan on that drive.
                    if (e.Items.USBAction == USBScanActionStatus.USBAttached)
                    {
                        LoggerExtensions.LogInformation(this._logger, "usb detection", Array.Empty<object>());
                        ISystemNotificationBuilder builder = this._systemNotificationManager.CreateNotificationBuilder().AddText(Resources.AskUsbScanNotificationText + drive + Resources.AskUsbScanNotificationRecommendation, new int?(), (string)null).AddText(Resources.AskUsbScanNotificationShortText, new int?(), (string)null).SetDuration(TimeSpan.FromMinutes(1.0)).AddButton(Resources.AskUsbScanNotificationScanButtonText, (IEnumerable<KeyValuePair<string, string>>)new Dictionary<string, string>()
            {
                {
                    "action",
                    "CreateUSBScanAction"
                },
                {
                    "driverLetter",
                    drive
                }
            }, (SystemNotificationButtonSettings)null);
                        // The second button has an empty argument set, so pressing it gives
                        // OnNotificationActivated no "action" key and that method does nothing
                        // with it.
                        SystemNotificationHelper.Show(builder.AddButton("CustomScanLinkAction", (IEnumerable<KeyValuePair<string, string>>)new Dictionary<string, string>(), new SystemNotificationButtonSettings()
                        {
                            ButtonType = SystemNotificationButtonType.Normal
                        }));
                    }
                    // An automatic USB callback only produces an info notification while another
                    // on-demand scan is active; when the scan state is Inactive, this method does
                    // nothing further for it.
                    if (this._antivirusStatusInfo.ScanState != AvOnDemandScanState.Inactive && e.Items.USBAction == USBScanActionStatus.USBScanAuto)
                    {
                        LoggerExtensions.LogInformation(this._logger, "Ongoing on demand scan, showing info notification", new object[1]
                        {
              (object) this._antivirusStatusInfo.ScanState
                        });
                        SystemNotificationHelper.Show(this._systemNotificationManager.CreateNotificationBuilder().AddText(Resources.OngoingScanAntivirusNotificationText, new int?(), (string)null));
                    }
                }
            }
        }

        private void OnNotificationActivated(object sender, SystemNotificationActivatedEventArgs e)
        {
            LoggerExtensions.LogInformation(this._logger, "Received notification activation {0}", new object[1]
            {
                (object) e.Argument
            });
            // This is the default pair with a null key and value. FirstOrDefault returns the same
            // default when a key is missing, so equality with it means "not found".
            KeyValuePair<string, string> none = new KeyValuePair<string, string>();
            KeyValuePair<string, string> notification = e.Argument.FirstOrDefault<KeyValuePair<string, string>>((Func<KeyValuePair<string, string>, bool>)(p => p.Key.Equals("action", StringComparison.Ordinal)));
            KeyValuePair<string, string> keyValuePair = e.Argument.FirstOrDefault<KeyValuePair<string, string>>((Func<KeyValuePair<string, string>, bool>)(p => p.Key.Equals("driverLetter", StringComparison.Ordinal)));
            // A scan is launched only when both keys are present and the action value matches
            // "CreateUSBScanAction" exactly under ordinal comparison; any other activation is
            // ignored.
            if (!none.Equals(notification) && string.Equals(notification.Value, "CreateUSBScanAction", StringComparison.Ordinal) && !none.Equals(keyValuePair))
            {
                List<string> stringList = new List<string>()
        {
          keyValuePair.Value
        };
                LoggerExtensions.LogInformation(this._logger, "Launch usb scan on driver {driver}", new object[1]
                {
          (object) keyValuePair.Value
                });
                // A running scan blocks a new one, so the USB scan is handed to the scheduler with
                // zero delay and the user is told it is delayed.
                if (this._antivirusStatusInfo.ScanState != AvOnDemandScanState.Inactive)
                {
                    LoggerExtensions.LogInformation(this._logger, "Delaying usb scan because there's an on demand scan ongoing state {0}", new object[1]
                    {
            (object) this._antivirusStatusInfo.ScanState
                    });
                    this._scanScheduler.Schedule(OnDemandScanType.USB, (IReadOnlyCollection<string>)stringList, AntivirusReason.USB, TimeSpan.Zero);
                    SystemNotificationHelper.Show(this._systemNotificationManager.CreateNotificationBuilder().AddText(Resources.DelayedUsbScanAntivirusNotificationText, new int?(), (string)null));
                    // Handeled is set only for recognised USB scan activations; it stays untouched
                    // for any other activation.
                    e.Handeled = true;
                }
                else
                {
                    LoggerExtensions.LogInformation(this._logger, "Start usb scan on driver {driver}", new object[1]
                    {
            (object) keyValuePair.Value
                    });
                    // When the scan actually begins with the USB reason, the Started event brings
                    // control to OnStarted, which opens the antivirus view.
                    this._scanControl.StartScanAsync(OnDemandScanType.USB, (IReadOnlyCollection<string>)stringList, AntivirusReason.USB);
                    e.Handeled = true;
                }
            }
        }

        /// <summary>
        /// Detaches both event handlers, clears the first-callback flag and disposes the callback
        /// subscription, so no further USB callbacks reach this instance.
        /// </summary>
        public void Dispose()
        {
            LoggerExtensions.LogInformation(this._logger, "Disposing", Array.Empty<object>());
            this._scanEvents.Started -= new EventHandler<ScanEventArgs>(this.OnStarted);
            this._systemNotificationManager.OnActivated -= new EventHandler<SystemNotificationActivatedEventArgs>(this.OnNotificationActivated);
            this._initialized = false;
            this._disposables.Dispose();
            LoggerExtensions.LogInformation(this._logger, "Disposed", Array.Empty<object>());
        }

        private void OnStarted(object sender, ScanEventArgs e)
        {
            LoggerExtensions.LogInformation(this._logger, "Scan on demand started, due to {0}", new object[1]
            {
                (object) e.Reason
            });
            // Only scans started for the USB reason open the view; any other reason is logged as a
            // warning and ignored.
            if (e.Reason != AntivirusReason.USB)
            {
                LoggerExtensions.LogWarning(this._logger, "The scan was not started by the usb detection. We can't schedule usb detection messages.", Array.Empty<object>());
            }
            else
            {
                // ScanType is set to USB before the workflow is created, so it already holds USB
                // when the view opens.
                this._scanSettings.ScanType = OnDemandScanType.USB;
                // The workflow run is marshalled onto the UI thread through the dispatcher
                // scheduler instead of running on the thread that raised Started.
                this._dispatcherScheduler.Invoke((Action)(() =>
                {
                    LoggerExtensions.LogInformation(this._logger, "Opening antivirus view as consequence of on demand usb scan", Array.Empty<object>());
                    // Each USB scan start creates a new transient antivirus workflow, and ForceRun
                    // is passed so that the workflow manager runs it.
                    this._workflowManager.RunAsync((IWorkflow)this._antivirusWorkflowFactory.CreateTransient<IAntivirusWorkflow>(), WorkflowRunOptions.ForceRun, Array.Empty<ExplicitDependency>());
                }));
            }
        }
    }
}
