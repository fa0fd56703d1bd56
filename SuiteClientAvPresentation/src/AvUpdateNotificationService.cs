/*
 * Shows a system notification about an AV update while a timestamp read from a protected file
 * under the common application data folder is later than the machine's boot time. It also shows an
 * error toast when a manual AV update fails. The constructor captures the boot time once and
 * starts a timer that fires immediately and then every 30 minutes. Each tick re-reads the file and
 * compares its time with the boot time, then either raises a notification with a fresh key or
 * disposes the timer so the checks stop. Initialize subscribes to update-failed callbacks, and
 * Dispose releases both the timer and that subscription.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Reactive;
using Foundation.Common.Security;
using Foundation.Composition;
using Foundation.Composition.Lifetimes;
using Foundation.Logging;
using Foundation.Rpc.Client;
using Foundation.SystemNotifications;
using Microsoft.Extensions.Logging;
using Suite.Client.Av.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels.Dialogs;
using Suite.Client.Presentation.ViewModels.Toasts;
using Suite.Common.Av.Communication.Callbacks;

namespace Suite.Client.Av.Presentation
{
    internal sealed class AvUpdateNotificationService : IContainerScopeService, IDisposable
    {
        private readonly ILogger logger;
        private readonly ICallbackObservable callbackObservable;
        private readonly IMessageToastService messageToastService;
        private readonly ISystemNotificationManager notificationManager;
        private readonly ISystemBootTimeProvider systemBootTimeProvider;


        /// <summary>
        /// Created in the constructor and also disposed from its own callback once the stored time
        /// is not after boot, which ends further ticks.
        /// </summary>
        private Timer? notificationTimer = null;
        private IDisposable? updateFailedSubscription = null;

        /// <summary>
        /// Read once at construction, so every tick compares against the same boot time.
        /// </summary>
        private DateTimeOffset bootTime;
        /// <summary>
        /// Incremented atomically for each shown notification so each one gets a distinct key;
        /// timer callbacks run on thread-pool threads and can overlap.
        /// </summary>
        private int systemUpdateId = 0;

        public AvUpdateNotificationService(
            ILogger<AvUpdateNotificationService> logger,
            ICallbackObservable callbackObservable,
            IMessageToastService messageToastService,
            ISystemNotificationManager notificationManager,
            ISystemBootTimeProvider systemBootTimeProvider,
            Update.IApplicationUpdate applicationUpdate)
        {
            this.logger = Check.NotNull(logger, nameof(logger));
            this.callbackObservable = Check.NotNull(callbackObservable, nameof(callbackObservable));
            this.messageToastService = Check.NotNull(messageToastService, nameof(messageToastService));
            this.notificationManager = Check.NotNull(notificationManager, nameof(notificationManager));
            this.systemBootTimeProvider = systemBootTimeProvider;
            bootTime = this.systemBootTimeProvider.GetBootTime();
            // Due time 0 runs the first check right away on a thread-pool thread, possibly before
            // Initialize is called; the period of 1800000 ms repeats it every 30 minutes.
            notificationTimer = new Timer(OnNotificationTimer, null, 0, 1800000);
        }

        public void Initialize()
        {
            // Until this runs, manual-update failures are not reported and only the timer path is
            // active.
            updateFailedSubscription = callbackObservable
                .GetObservable<AvUpdateFailedCallback>()
                .Subscribe(OnAvUpdateFailed);
        }

        public void Dispose()
        {
            notificationTimer?.Dispose();
            updateFailedSubscription?.Dispose();
        }

        private void OnNotificationTimer(object e)
        {
            try
            {
                // This fallback is used when the file is missing or its text is empty; for a boot
                // within the last five years it leads to the else branch and no notification.
                DateTime d = DateTime.Now.AddYears(-5);
                string timerSetTo = string.Empty;

                string sNotifyLocation = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "SuiteAgent"), "AVNotifyMe.txt");
                if (File.Exists(sNotifyLocation))
                {
                    using (var reader = new StreamReader(sNotifyLocation))
                    {
                        string encrText = reader.ReadToEnd();
                        reader.Close();
                        if (!string.IsNullOrEmpty(encrText))
                        {
                            timerSetTo = ObjectProtector.ExposeString(encrText);
                        }
                        // If the text is non-empty but does not parse, TryParse overwrites d with
                        // DateTime.MinValue rather than keeping the five-year fallback.
                        if (!string.IsNullOrEmpty(timerSetTo) && DateTime.TryParse(timerSetTo.ToString(), out d))
                        {
                            logger.Trace($"AvUpdateNotificationService NotifyTimer={d}");
                        }
                    }
                }

                // The local DateTime gets the local zone's offset for that moment so it can be
                // compared with the boot DateTimeOffset. For example, a stored time of 10:00 with
                // a boot at 09:00 the same day shows a notification, while a boot at 11:00
                // disposes the timer instead.
                if (new DateTimeOffset(d, TimeZoneInfo.Local.GetUtcOffset(d)) > bootTime)
                {
                    logger.Trace($"AvUpdateNotificationService: We've restarted since Timer set - show notification");
                    // The same empty list serves as both header data and activation arguments, so
                    // the notification carries no extra key/value pairs.
                    List<KeyValuePair<string, string>> dictionary = new List<KeyValuePair<string, string>>();
                    notificationManager.CreateNotificationBuilder()
                                       .AddHeader(UpdateMessageConstants.AppName, dictionary)
                                       .AddText(UpdateMessageConstants.NotificationTitle)
                                       .AddText(UpdateMessageConstants.NotificationDescription)
                                       .AddArguments(dictionary)
                                       .SetKey($"{AvUpdateNotificationSettings.NotificationKey}{Interlocked.Increment(ref systemUpdateId)}", AvUpdateNotificationSettings.NotificationGroup)
                                       .Show();

                }
                else
                {
                    logger.Trace($"AvUpdateNotificationService: We've not restarted yet - do not show notification");
                    // Nothing in this class restarts the timer, so after this the check runs again
                    // only when a new instance is constructed.
                    notificationTimer?.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged and the timer keeps running, so the next tick tries
                // again.
                logger.Error($"AvUpdateNotificationService error: {ex.Message}");
            }
        }

        private void OnAvUpdateFailed(AvUpdateFailedCallback e)
        {
            // Failures with non-manual reasons are ignored here.
            if (e.Reason.IsManual())
            {
                messageToastService.ShowError(AvUpdateFailedConstants.ManualUpdateFailedMessage, AvTrackingKeys.ManualUpdateFailed);
            }
        }
    }
}
