/*
 * Turns antivirus scan completions and ransomware process terminations into OS notifications, and
 * turns clicks on those notifications back into app workflows. Initialize subscribes to the scan,
 * ransomware and notification-activation events and Dispose detaches them, so the handlers only
 * run between those two calls. Each notification carries a WorkflowName argument holding a
 * workflow interface's full type name, and the same argument is matched on activation to choose
 * which workflow to start. Workflow launches go through the UI thread scheduler, where the main
 * window is brought forward before the workflow runs.
 */
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.IO;
using Foundation.Composition.Lifetimes;
using Foundation.Logging;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.Threading;
using Foundation.SystemNotifications;
using Suite.Client.Av.Presentation.Properties;
using Suite.Client.Av.Presentation.Workflows.Main;
using Suite.Client.Av.Presentation.Workflows.RecoverFiles;
using Suite.Client.Presentation.ViewModels.Toasts;
using Suite.Client.Presentation.Workflows;
using Suite.Common.Av;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace Suite.Client.Av.Presentation
{
    /// <summary>
    /// Encapsulates a service that OS notifications to return to to the app.
    /// </summary>
    /// <seealso cref="Foundation.Composition.IContainerScopeService" />
    /// <seealso cref="System.IDisposable" />
    internal class ScanNotificationsService : Foundation.Composition.IContainerScopeService, IDisposable
    {
        #region Fields

        private readonly IScanEvents scanEvents;
        private readonly ISystemNotificationManager notificationManager;
        private readonly IMessageToastService messageToastService;
        private readonly IFactory<IAntivirusWorkflow> antivirusWorkflowFactory;
        private readonly IFactory<IAvRecoverFilesWorkflow> avRecoverFilesWorkflowFactory;
        private readonly IWorkflowManager workflowManager;
        private readonly Foundation.Sdk.Presentation.Threading.IUIThreadScheduler dispatcherScheduler;
        private readonly Foundation.Sdk.Presentation.Window.IMainWindowControls mainWindowControls;
        private readonly IRansomwareEvents ransomware;

        /// <summary>
        /// Full type names serve as the WorkflowName values written into notifications and compared
        /// ordinally on activation, so the strings sent and the strings matched come from the same
        /// source.
        /// </summary>
        private static readonly string AvWorkflowName = typeof (IAntivirusWorkflow).FullName;
        private static readonly string RecoverFilesWorkflowName = typeof (IAvRecoverFilesWorkflow).FullName;
        /// <summary>
        /// Shared by both notification handlers and bumped with Interlocked.Increment, so each key
        /// built by this instance gets a distinct suffix even when events arrive on different
        /// threads.
        /// </summary>
        private int lastUniquenessNotificationIndex;

        #endregion

        #region constructor

        /// <summary>
        ///     Constructs a new instance of type
        ///     <see cref="Suite.Client.Av.Presentation.ScanNotificationsService" />
        /// </summary>
        public ScanNotificationsService(IScanEvents scanEvents,
                                        ISystemNotificationManager notificationManager,
                                        IMessageToastService messageToastService,
                                        IFactory<IAntivirusWorkflow> antivirusWorkflowFactory,
                                        IFactory<IAvRecoverFilesWorkflow> avRecoverFilesWorkflowFactory,
                                        IWorkflowManager workflowManager,
                                        Foundation.Sdk.Presentation.Threading.IUIThreadScheduler dispatcherScheduler,
                                        Foundation.Sdk.Presentation.Window.IMainWindowControls mainWindowControls,
                                        IRansomwareEvents ransomware)
        {
            this.scanEvents = Check.NotNull(scanEvents, nameof(scanEvents));
            this.notificationManager = Check.NotNull(notificationManager, nameof(notificationManager));
            this.messageToastService = Check.NotNull(messageToastService, nameof(messageToastService));
            this.antivirusWorkflowFactory = Check.NotNull(antivirusWorkflowFactory, nameof(antivirusWorkflowFactory));
            this.avRecoverFilesWorkflowFactory = Check.NotNull(avRecoverFilesWorkflowFactory, nameof(avRecoverFilesWorkflowFactory));
            this.workflowManager = Check.NotNull(workflowManager, nameof(workflowManager));
            this.dispatcherScheduler = Check.NotNull(dispatcherScheduler, nameof(dispatcherScheduler));
            this.mainWindowControls = Check.NotNull(mainWindowControls, nameof(mainWindowControls));
            this.ransomware = Check.NotNull(ransomware, nameof(ransomware));
        }

        #endregion

        #region public methods

        /// <summary>
        /// Attaches the three handlers; calling it again without Dispose in between would attach
        /// them a second time, and each event would then raise two notifications.
        /// </summary>
        public void Initialize()
        {
            scanEvents.Completed += HandleScanCompleted;
            notificationManager.OnActivated += HandleNotificationActivated;
            ransomware.ProcessTerminated += HandleTerminateThreat;
        }

        /// <summary>
        /// Removes exactly the handlers Initialize added, so events stop reaching this instance
        /// once its scope ends.
        /// </summary>
        public void Dispose()
        {
            scanEvents.Completed -= HandleScanCompleted;
            notificationManager.OnActivated -= HandleNotificationActivated;
            ransomware.ProcessTerminated -= HandleTerminateThreat;
        }

        /// <summary>
        /// Only quarantined threats are counted, and that number picks among three resources: zero
        /// and one use fixed strings, and any larger count, e.g. 3, is formatted into the
        /// multiple-threats string with the current culture.
        /// </summary>
        private static string GetScanResultNotificationText(CompletedScanEventArgs e)
        {
            int threatsCount = e.Threats.Count(x => x.IsQuarantined());

            switch (threatsCount)
            {
                case 0:
                    return Resources.Scan_Notification_Item_Text_NoThreatsFound;
                case 1:
                    return Resources.Scan_Notification_Item_Text_OneThreatFound;
                default:
                    return string.Format(CultureInfo.CurrentCulture, Resources.Scan_Notification_Item_Text_MultipleThreatsFound, threatsCount);
            }
        }

        /// <summary>
        /// Returns the extra text line for the scan notification: an empty string when nothing was
        /// quarantined, the shortened original location of the single quarantined threat when there
        /// is exactly one, and null for two or more, which tells HandleScanCompleted to add no
        /// line.
        /// </summary>
        private static string GetScanResultNotificationActions(CompletedScanEventArgs e)
        {
            int threatsCount = e.Threats.Count(x => x.IsQuarantined());

            switch (threatsCount)
            {
                case 0:
                    return string.Empty;
                case 1:
                    {
                        var threat = e.Threats.FirstOrDefault(x => x.IsQuarantined());
                        // A null threat or location falls back to an empty string, which
                        // PrepareFromNotificationTriggerText returns unchanged.
                        return PrepareFromNotificationTriggerText(threat?.OriginalLocation ?? string.Empty);
                    }
                default:
                    return null;
            }
        }

        /// <summary>
        /// Shortens a path for display by keeping the file name and cutting characters off the end
        /// of its directory, with an ellipsis inserted, until the whole string is at most 80
        /// characters or the directory is used up. Null or empty input is returned as is.
        /// </summary>
        private static string PrepareFromNotificationTriggerText(string e)
        {
            if (string.IsNullOrEmpty(e))
                return e;

            // Trimming runs before the split, so the file name and directory are taken from the
            // trimmed path.
            e = LongPathHelper.TrimWin32LongPath(e);

            string fileName = Path.GetFileName(e);
            // A root or name-only path has no directory, so path is empty, the loop is skipped,
            // and the path is returned unshortened even if it is over 80 characters.
            string path = Path.GetDirectoryName(e) ?? string.Empty;

            // Each pass drops one trailing directory character and rebuilds with the
            // four-character ellipsis, so the first pass can lengthen the string. Example: a
            // 90-character directory and a 9-character file name give 100 characters; the first
            // pass makes 89+4+9 = 102, and the loop stops with a 67-character directory at 67+4+9
            // = 80. If the file name alone exceeds 76 characters, the directory is exhausted and
            // the result is the ellipsis followed by the file name.
            while (e.Length > 80 && !string.IsNullOrEmpty(path))
            {
                path = path.Substring(0, path.Length - 1);

                e = path + @"...\" + fileName;
            }

            return e;
        }

        private void HandleNotificationActivated(object sender, SystemNotificationActivatedEventArgs e)
        {
            // When no WorkflowName key is present, FirstOrDefault yields a default pair whose key
            // and value are null.
            KeyValuePair<string, string> workflowName = e.Argument.FirstOrDefault(p => p.Key.Equals("WorkflowName", StringComparison.Ordinal));

            // Comparing with the default pair skips activations without a WorkflowName argument,
            // leaving Handeled unset so they are not claimed here.
            if (!workflowName.Equals(default(KeyValuePair<string, string>)))
            {
                if (string.Equals(workflowName.Value, AvWorkflowName, StringComparison.Ordinal))
                {
                    // Invoke hands the launch to the UI thread scheduler, so the window and
                    // workflow calls are made there rather than on the activation callback's
                    // thread.
                    dispatcherScheduler.Invoke(RunAvWorkflow);

                    e.Handeled = true;
                }

                if (string.Equals(workflowName.Value, RecoverFilesWorkflowName, StringComparison.Ordinal))
                {
                    dispatcherScheduler.Invoke(RunRecoverFilesWorkflow);

                    e.Handeled = true;
                }
            }
        }

        private void HandleScanCompleted(object sender, CompletedScanEventArgs e)
        {
            var arguments = new List<KeyValuePair<string, string>>();

            // Any quarantined threat makes a click open the recover-files workflow; otherwise it
            // opens the main antivirus workflow.
            if (e.Threats.Count(x => x.IsQuarantined()) > 0)
            {
                arguments.Add(new KeyValuePair<string, string>("WorkflowName", RecoverFilesWorkflowName));
            }
            else
            {
                arguments.Add(new KeyValuePair<string, string>("WorkflowName", AvWorkflowName));
            }

            // The same argument list is attached to both the header and the notification itself,
            // so activating either carries the WorkflowName back to HandleNotificationActivated.
            var builder = notificationManager.CreateNotificationBuilder()
                                             .AddHeader(Resources.Scan_Notification_Header_Text, arguments)
                                             .AddText(GetScanResultNotificationText(e))
                                             .AddArguments(arguments)
                                             .SetKey(String.Format(CultureInfo.InvariantCulture, "{0}_{1}", "OnScanCompletedNotification", Interlocked.Increment(ref lastUniquenessNotificationIndex)), "ScanNotifications");

            // Null means two or more quarantined threats, whose count is already in the main text,
            // so no second line is added; an empty string is still appended.
            string action = GetScanResultNotificationActions(e);

            if (action != null)
            {
                builder.AddText(action);
            }

            builder.Show();
        }

        /// <summary>
        /// Builds a terminated-threat notification showing the shortened executable path; a click
        /// always opens the main antivirus workflow, and the key draws on the shared counter with a
        /// prefix distinct from scan notifications.
        /// </summary>
        private void HandleTerminateThreat(object sender, ProcessTerminatedEventArgs e)
        {
            var arguments = new List<KeyValuePair<string, string>>
            {
                {new KeyValuePair<string, string>("WorkflowName", AvWorkflowName)}
            };

            notificationManager.CreateNotificationBuilder()
                               .AddHeader(Resources.ThreatTerminated_Notification_Header_Text, arguments)
                               .AddText(Resources.ThreatTerminated_Notification_Item_Text_OneThreatFound)
                               .AddText(PrepareFromNotificationTriggerText(e.ExecutablePath))
                               .AddArguments(arguments)
                               .SetKey($"{"HandleTerminateThreat"}_{Interlocked.Increment(ref lastUniquenessNotificationIndex)}", "ScanNotifications").Show();
        }

        /// <summary>
        /// Brings the main window forward before starting a new transient antivirus workflow;
        /// RunRecoverFilesWorkflow follows the same order with the recover-files factory.
        /// </summary>
        private void RunAvWorkflow()
        {
            mainWindowControls.ShowAndActivate();

            ((IWorkflowManager) workflowManager).RunAsync(antivirusWorkflowFactory.CreateTransient(), WorkflowRunOptions.None);
        }

        private void RunRecoverFilesWorkflow()
        {
            mainWindowControls.ShowAndActivate();

            ((IWorkflowManager) workflowManager).RunAsync(avRecoverFilesWorkflowFactory.CreateTransient(), WorkflowRunOptions.None);
        }

        #endregion
    }
}
