/*
 * Wraps the system notification manager so that VPN notifications carry the VPN workflow's type
 * name, and reacts when such a notification is activated. CreateNotificationBuilder tags each
 * notification it builds. The activation handler is attached in the constructor and detached in
 * Dispose. It looks for that tag and, unless a SuppressOpenView argument is present, brings the
 * main window forward and starts a new VPN workflow through the UI thread scheduler. Outside
 * subscribers to OnActivated attach directly to the wrapped manager.
 */
using Foundation.Annotations;
using Foundation.Common;
using Foundation.SystemNotifications;
using Foundation.Sdk.Presentation.Window;
using Suite.Client.Vpn.Presentation.Workflows;
using System;
using IFactory = Foundation.Composition.Lifetimes.IFactory<Suite.Client.Vpn.Presentation.Workflows.IVpnWorkflow>;
using IUIThreadScheduler = Foundation.Sdk.Presentation.Threading.IUIThreadScheduler;
using IWorkflowManager = Suite.Client.Presentation.Workflows.IWorkflowManager;
using System.Linq;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Composition;
using System.Collections.Generic;

namespace Suite.Client.Vpn.Presentation.Notifications
{
    internal sealed class VpnSystemNotificationManager : IVpnSystemNotificationManager, IDisposable
    {
        /// <summary>
        /// Full type name of IVpnWorkflow, written into notifications and compared ordinally on
        /// activation to recognise them.
        /// </summary>
        private static readonly string WorkflowId = typeof(IVpnWorkflow).FullName;

        /// <summary>
        /// The mere presence of this argument key, whatever its value, stops activation from
        /// opening the window or starting the workflow.
        /// </summary>
        public const string SuppressOpenViewKey = "SuppressOpenView";

        public VpnSystemNotificationManager(
            [Dependency] ISystemNotificationManager notificationManager,
            [Dependency] IUIThreadScheduler dispatcherScheduler,
            [Dependency] IMainWindowControls mainWindowControls,
            [Dependency] IWorkflowManager workflowManager,
            [Dependency] IFactory vpnWorkflowFactory)
        {
            _notificationManager = Check.NotNull(notificationManager, nameof(notificationManager));
            _dispatcherScheduler = Check.NotNull(dispatcherScheduler, nameof(dispatcherScheduler));
            _mainWindowControls = Check.NotNull(mainWindowControls, nameof(mainWindowControls));
            _workflowManager = Check.NotNull(workflowManager, nameof(workflowManager));
            _vpnWorkflowFactory = Check.NotNull(vpnWorkflowFactory, nameof(vpnWorkflowFactory));

            _notificationManager.OnActivated += NotificationManager_OnActivated;
        }

        /// <summary>
        /// Handlers are forwarded to the wrapped manager, so they see every activation, VPN or not,
        /// in addition to this class's own handler.
        /// </summary>
        public event EventHandler<SystemNotificationActivatedEventArgs> OnActivated
        {
            add => _notificationManager.OnActivated += value;
            remove => _notificationManager.OnActivated -= value;
        }
        
        public void Dispose()
        {
            _notificationManager.OnActivated -= NotificationManager_OnActivated;
        }

        public ISystemNotificationBuilder CreateNotificationBuilder()
        {
            // The same single workflow-id pair goes into both the header and the arguments, and
            // the activation handler reads it back from the arguments.
            var workflowIdArg = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(Launch.ArgKeyWorkflowId, WorkflowId),
            };
            return _notificationManager.CreateNotificationBuilder()
                                       .AddHeader(Launch.HeaderKeyHasWorkflowArgs, workflowIdArg)
                                       .AddArguments(workflowIdArg);
        }

        public void RemoveNotification(string tag, string group = null)
        {
            _notificationManager.RemoveNotification(tag, group);
        }

        private void NotificationManager_OnActivated(object sender, SystemNotificationActivatedEventArgs e)
        {
            // When no key matches, FirstOrDefault returns a default pair with a null key and
            // value, which the checks below compare against.
            var suppressOpenView = e.Argument.FirstOrDefault(p => p.Key.Equals(SuppressOpenViewKey, StringComparison.Ordinal));
            var workflowIdArg = e.Argument.FirstOrDefault(p => p.Key.Equals(Launch.ArgKeyWorkflowId, StringComparison.Ordinal));

            var none = default(KeyValuePair<string, string>);
            if (none.Equals(suppressOpenView) &&
                !none.Equals(workflowIdArg) &&
                string.Equals(workflowIdArg.Value, WorkflowId, StringComparison.Ordinal))
            {
                // Shows the window first, then starts a fresh transient workflow, without awaiting
                // RunAsync.
                _dispatcherScheduler.Invoke(() =>
                {
                    _mainWindowControls.ShowAndActivate();
                    _workflowManager.RunAsync(_vpnWorkflowFactory.CreateTransient());
                });

                // Only notifications this class acted on are marked handled.
                e.Handeled = true;
            }
        }
        
        private readonly ISystemNotificationManager _notificationManager;
        private readonly IUIThreadScheduler _dispatcherScheduler;
        private readonly IMainWindowControls _mainWindowControls;
        private readonly IWorkflowManager _workflowManager;
        private readonly IFactory _vpnWorkflowFactory;
    }
}
