/*
 * Turns quarantine removals and reverts into tracked threat events. After Initialize subscribes to
 * the quarantine contents, each ItemsRemoved or ItemsReverted notification enqueues work on a
 * private logging task queue, so the event is built and sent after the handler returns. The queued
 * work creates a ThreatDeleteEvent or ThreatIgnoreEvent and fills it with a fresh attempt id, the
 * item counts and one threat entry per item. It then hands the event to the meta event tracker.
 * Both dispose paths unsubscribe first and then release the queue through its ownership token.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.IO;
using Foundation.Common.Threading;
using Foundation.Composition;
using Foundation.Tracking;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using Calvotor.Abstractions;
using Calvotor.Abstractions.Quarantine;
using Suite.Service.Av.Internal;

namespace Suite.Service.Av.Reporting.Threat
{
    internal sealed class QuarantineReportingService : IContainerScopeService, IAsyncDisposable, IDisposable
    {
        private readonly IQuarantineContents quarantineContents;
        private readonly IMetaEventTracker metaEventTracker;

        private readonly ITaskQueue taskQueue;
        private readonly ITaskQueueOwnershipToken taskQueueOwnershipToken;

        public QuarantineReportingService(IQuarantineContents quarantineContents, IMetaEventTracker metaEventTracker)
        {
            Check.NotNull(quarantineContents, nameof(quarantineContents));
            Check.NotNull(metaEventTracker, nameof(metaEventTracker));

            this.quarantineContents = quarantineContents;
            this.metaEventTracker = metaEventTracker;

            taskQueue = TaskQueueFactory.CreateWithLogging(nameof(QuarantineReportingService),
                out taskQueueOwnershipToken);
        }

        /// <summary>
        /// Nothing is reported until this runs, and calling it twice would subscribe each handler
        /// twice.
        /// </summary>
        public void Initialize()
        {
            quarantineContents.ItemsRemoved += HandleQuarantineContentsItemsRemoved;
            quarantineContents.ItemsReverted += HandleQuarantineContentsItemsReverted;
        }

        public async ValueTask DisposeAsync()
        {
            UnsubscribeFromQuarantineContents();

            // Unsubscribing before the token is disposed stops the handlers from adding work to a
            // queue that is being released.
            await taskQueueOwnershipToken.DisposeAsync().ConfigureAwait(false);
        }

        public void Dispose()
        {
            UnsubscribeFromQuarantineContents();

            taskQueueOwnershipToken.Dispose();
        }

        /// <summary>
        /// Fills the event in place, first the general fields and then one appended threat per item
        /// in collection order. For two items, ThreatsProcessedCount becomes 2 and Threats gains
        /// two entries.
        /// </summary>
        private static void TrackThreatEvent([NotNull] ThreatEvent threatEvent,
            [NotNull] IReadOnlyCollection<QuarantineItem> quarantineItems)
        {
            AddGeneralDataToEvent(threatEvent, quarantineItems.Count);

            foreach (QuarantineItem item in quarantineItems)
            {
                AddThreatToEvent(threatEvent, item);
            }
        }

        /// <summary>
        /// A new Guid is drawn per call, so each tracked event gets its own CheckAttemptId. Every
        /// item counts as processed, so the not-processed count is fixed at 0.
        /// </summary>
        private static void AddGeneralDataToEvent([NotNull] ThreatEvent threatEvent, int itemsCount)
        {
            threatEvent.CheckAttemptId = Guid.NewGuid();
            threatEvent.Details.ThreatsNotProcessedCount = 0;
            threatEvent.Details.ThreatsProcessedCount = itemsCount;
        }

        /// <summary>
        /// Each string field is lower-cased with the invariant culture, so values do not depend on
        /// the machine's locale. JoinMalwareValues turns an item's malware values into one string
        /// per field.
        /// </summary>
        private static void AddThreatToEvent([NotNull] ThreatEvent threatEvent, [NotNull] QuarantineItem item)
        {
            var threat = new ThreatEventThreat
            {
                Path = item.File.Name.ToLowerInvariant().TrimWin32LongPath(),
                FileHash = item.JoinMalwareValues(x => x.Hash).ToLowerInvariant(),
                IsProcessed = true,
                Type = item.JoinMalwareValues(x => x.Type).ToLowerInvariant(),
                Name = item.JoinMalwareValues(x => x.Name).ToLowerInvariant(),
                ScannerType = item.JoinMalwareValues(x => x.ScannerType).ToLowerInvariant(),
            };

            threatEvent.Details.Threats.Add(threat);
        }

        private void UnsubscribeFromQuarantineContents()
        {
            quarantineContents.ItemsRemoved -= HandleQuarantineContentsItemsRemoved;
            quarantineContents.ItemsReverted -= HandleQuarantineContentsItemsReverted;
        }

        private void HandleQuarantineContentsItemsRemoved(object sender, QuarantineItemsRemoveEventArgs e)
        {
            // Items are captured here because the queued work runs later, after this handler has
            // returned.
            var items = e.Items;

            taskQueue.WithOperationName("TrackDeleteThreat").Enqueue(() =>
            {
                var threatEvent = new ThreatDeleteEvent();

                TrackThreatEvent(threatEvent, items);

                metaEventTracker.Track(threatEvent, null);
            });
        }

        private void HandleQuarantineContentsItemsReverted(object sender, QuarantineItemsRevertEventArgs e)
        {
            var items = e.Items;

            taskQueue.WithOperationName("TrackIgnoreThreat").Enqueue(() =>
            {
                var threatEvent = new ThreatIgnoreEvent();

                // Reverted entries wrap the quarantine items. Each one is unwrapped and copied to
                // an array when the queued work runs, not when the event is raised.
                TrackThreatEvent(threatEvent, items.Select(x => x.Item).ToArray());

                metaEventTracker.Track(threatEvent, null);
            });
        }
    }
}
