/*
 * Reads details of a previous engine freeze from one registry key and sends them as a single
 * tracking event. The work runs on the service's own task queue, and `Initialize` queues it. A
 * missing key or value sends an empty string for that property rather than skipping the event.
 * Disposal releases the queue's ownership token, which is the only handle kept for ending the
 * queue.
 */
using System;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data.Persistence;
using Foundation.Common.Data.Persistence.Registry;
using Foundation.Common.Threading;
using Foundation.Composition;
using Foundation.Tracking;
using Foundation.Tracking.Distribution;
using Foundation.Tracking.Distribution.Events;

namespace Calvotor.Aura.Manager.Tracking
{
    internal class EngineFreezeTrackingService :
        IContainerScopeService
    {
        #region Fields and Consts

        private readonly IRegistryDataContainerFactory registryDataContainerFactory;
        private readonly IEventTracker eventTracker;
        private readonly ITaskQueue taskQueue;
        private readonly ITaskQueueOwnershipToken taskQueueOwnershipToken;

        #endregion

        #region Constructors

        public EngineFreezeTrackingService(IRegistryDataContainerFactory registryDataContainerFactory,IEventTracker eventTracker)
        {
            Check.NotNull(registryDataContainerFactory, nameof(registryDataContainerFactory));
            Check.NotNull(eventTracker, nameof(eventTracker));

            this.registryDataContainerFactory = registryDataContainerFactory;
            this.eventTracker = eventTracker;
            // The queue is created together with an ownership token. Both dispose methods release
            // that token rather than the queue.
            this.taskQueue = TaskQueueFactory.CreateWithLogging(nameof(EngineFreezeTrackingService), out this.taskQueueOwnershipToken);
        }

        #endregion

        #region IContainerService Implementation

        public void Initialize()
        {
            // `Initialize` only enqueues the work, so it returns without touching the registry.
            // The read and the tracking call happen later on the queue.
            this.taskQueue.WithOperationName("Dispatch data for Tracking.").Enqueue(this.TrackEngineFreeze);
        }

        #endregion

        #region IDisposable Implementation

        public void Dispose()
        {
            this.taskQueueOwnershipToken.Dispose();
        }

        #endregion

        #region IAsyncDisposable Implementation

        public async ValueTask DisposeAsync()
        {
            await this.taskQueueOwnershipToken.DisposeAsync().ConfigureAwait(false);
        }

        #endregion

        #region Overrides

        private void TrackEngineFreeze()
        {
            string lastAuraVersion = string.Empty;
            string freezeSummary = string.Empty;
            string hasLocalFail = string.Empty;

            // If the key cannot be opened, all three locals stay empty and the event is still sent
            // with empty values.
            if(this.registryDataContainerFactory.TryOpen(@"LocalMachine:Software\Welmero\EngineFrozenDetails",true, out var dataContainer))
            {
                // The container is disposed as soon as the reads finish, before the tracking call.
                using (dataContainer)
                {
                    dataContainer.TryRead("AuraVersion", out lastAuraVersion);
                    dataContainer.TryRead("DetailsSummary", out freezeSummary);
                    dataContainer.TryRead("IsFail", out hasLocalFail);
                }           
                
            }
            // The `?? string.Empty` guards cover a failed `TryRead` that leaves its out value
            // null, so every property sent is a string.
            this.eventTracker.Track(new EventMetadata("enginefreezetracking"), new System.Collections.Generic.Dictionary<string, object>()
            { { "PropertyType", "global" }, { "LastFreezeAuraVersion", lastAuraVersion ?? string.Empty }, { "LastFreezeDetailsSummary", freezeSummary ?? string.Empty }, { "LastFreezeHasLocalFail", hasLocalFail ?? string.Empty } });
        }

        #endregion
    }
}
