/*
 * Sends one app_start tracking event after all plugins have loaded. The event carries fixed reason
 * and source strings plus every setting reported by the registered settings report appenders.
 * Initialize queues the work on a private task queue. The queued task waits for the
 * AllPluginsLoaded event through the attach and detach helpers, then builds and tracks the event.
 * If the wait is cancelled, the OperationCanceledException is swallowed and no event is sent.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Threading;
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Foundation.Tracking;
using Foundation.Tracking.Declarative;
using Newtonsoft.Json;
using Suite.Service.Modularity;

namespace Suite.Service.Tracking.Lifecycle
{
    /// <summary>
    /// Event payload tagged with the name app_start; the JsonProperty attributes set its JSON keys.
    /// </summary>
    [EventMetadata("app_start")]
    public class AppStartEvent
    {
        [JsonProperty("reason")]
        public string Reason { get; set; }
        [JsonProperty("source")]
        public string Source { get; set; }
        /// <summary>
        /// Although it has only a getter, the dictionary is created empty in the constructor and
        /// filled in place with Add, so it is never null.
        /// </summary>
        [JsonProperty("settings")]
        public System.Collections.Generic.Dictionary<string, object> Settings { get; }

        public AppStartEvent()
        {
            Settings = new System.Collections.Generic.Dictionary<string, object>();
        }
    }

    internal sealed class AppStartTrackingService : IContainerScopeService, IAsyncDisposable
    {
        private readonly IMetaEventTracker FEventTracker;
        private readonly IPluginCatalog<ISettingsReportAppender> FSettingsReportAppenders;
        private readonly INotifyAllPluginsLoaded FNotifyAllPluginsLoaded;
        private readonly ITaskQueue TaskQueue;
        private readonly ITaskQueueOwnershipToken QueueOwnershipToken;

        public AppStartTrackingService([NotNull] IMetaEventTracker eventTracker,
                                       [NotNull] IPluginCatalog<ISettingsReportAppender> settingsReportAppenders,
                                       [NotNull] INotifyAllPluginsLoaded notifyAllPluginsLoaded)
        {
            Check.NotNull(eventTracker, "eventTracker");
            Check.NotNull(settingsReportAppenders, "settingsReportAppenders");
            Check.NotNull(notifyAllPluginsLoaded, "notifyAllPluginsLoaded");

            FEventTracker = eventTracker;
            FSettingsReportAppenders = settingsReportAppenders;
            FNotifyAllPluginsLoaded = notifyAllPluginsLoaded;
            // This queue comes from the plain CreateWithLogging overload rather than
            // CreateCancelPrevious.
            TaskQueue = TaskQueueFactory.CreateWithLogging(GetType().Name, out QueueOwnershipToken);
        }
        public void Initialize()
        {
            TaskQueue.WithOperationName(nameof(TrackAppStartEvent)).Enqueue(TrackAppStartEvent);
        }
        public async ValueTask DisposeAsync()
        {
            await QueueOwnershipToken.DisposeAsync().ConfigureAwait(false);
        }
        public void Dispose()
        {
            QueueOwnershipToken.Dispose();
        }
        private async Task TrackAppStartEvent(CancellationToken cancellationToken)
        {
            try
            {
                // Completes once AllPluginsLoaded fires. WaitForEventAsync uses the two helpers to
                // subscribe its own handler and later remove it.
                await TaskServices.WaitForEventAsync(attachHandler: AttachToAllPluginsLoaded, detachHandler: DetachFromAllPluginsLoaded, token: cancellationToken).ConfigureAwait(false);
                var appStartEvent = new AppStartEvent();
                appStartEvent.Reason = "system boot";
                appStartEvent.Source = "installation process";
                // Settings from all appenders are flattened into one dictionary. If two appenders
                // report the same key, Add throws ArgumentException, which escapes the task, so
                // nothing is tracked.
                foreach (var setting in FSettingsReportAppenders.Plugins.SelectMany(p => p.EnumerateSettings()))
                    appStartEvent.Settings.Add(setting.Key, setting.Value);
                FEventTracker.Track(appStartEvent);
            }
            catch (OperationCanceledException)
            {
            }
        }
        /// <summary>
        /// Called by WaitForEventAsync with the handler it creates; DetachFromAllPluginsLoaded
        /// removes that same delegate.
        /// </summary>
        private void AttachToAllPluginsLoaded(EventHandler handler)
        {
            FNotifyAllPluginsLoaded.AllPluginsLoaded += handler;
        }
        private void DetachFromAllPluginsLoaded(EventHandler handler)
        {
            FNotifyAllPluginsLoaded.AllPluginsLoaded -= handler;
        }
    }
}
