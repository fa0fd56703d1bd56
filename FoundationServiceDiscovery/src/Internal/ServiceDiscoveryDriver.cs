/*
 * Collects section-update queries from a controls relay, applies them in deduplicated batches
 * through a section updater, and keeps the consumed sections fresh with a periodic refresh loop.
 * Initialize holds queries back for a short startup delay, then flushes them and from then on
 * flushes on each new query while no batch from OpenBatch is open. A flush puts the queries into a
 * shared queue and schedules a locked drain that updates them. The first drain that updates
 * anything starts one background loop, which refreshes uncached or expired sections each update
 * interval. The drain and the loop take the same async lock, so their updates never overlap.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Reactive;
using Foundation.Common.Threading;
using Foundation.Common.Time;
using Foundation.Composition;
using Nito.AsyncEx;
using static System.Threading.Interlocked;
using static System.Threading.Volatile;

namespace Foundation.ServiceDiscovery.Internal
{
    internal sealed class ServiceDiscoveryDriver: IContainerScopeService, IBatchedConfigurationDiscoverer
    {
        /// <summary>
        /// Queries that arrive during this window build up in the buffer and are sent together by
        /// the first flush.
        /// </summary>
        public static readonly TimeSpan InitialProcessQueriesThreshold = TimeSpan.FromMilliseconds(500d);
        
        private readonly ISectionUpdater m_SectionUpdater;
        private readonly ServiceDiscoveryControlsRelay m_ControlsRelay;
        private readonly IConfigurationDiscoverer m_ConfigurationDiscoverer;
        private readonly IServiceDiscoveryCache m_ServiceDiscoveryCache;
        private readonly ICalendarTimeService m_CalendarTimeService;
        private readonly ITaskQueue m_ServiceDiscoveryTaskQueue;
        private readonly ITaskQueueOwnershipToken m_ServiceDiscoveryTaskQueueOwnership;
        /// <summary>
        /// A separate queue holds the long-running refresh loop, so the loop does not occupy the
        /// queue that runs the drains.
        /// </summary>
        private readonly ITaskQueue m_ProcessAllTaskQueue;
        private readonly ITaskQueueOwnershipToken m_ProcessAllTaskQueueOwnership;
        private static readonly Reason ProcessQueriesReason = new Reason(nameof(ProcessQueriesReason));

        /// <summary>
        /// RequestSectionUpdate fills this queue and ExtractQueries empties it while the lock is
        /// held. A single drain may take queries that several flushes added.
        /// </summary>
        private readonly ConcurrentQueue<SectionParametersQuery> m_SectionParametersQueries = new ConcurrentQueue<SectionParametersQuery>();
        private readonly DisposableBag m_DisposeHandle = new DisposableBag(1);
        private readonly AsyncLock m_Lock = new AsyncLock();

        /// <summary>
        /// Set through Buffer's out parameter in Initialize. It stays null before Initialize, which
        /// is why OnBatchedConfigurationClose uses a null-conditional call.
        /// </summary>
        private IFlushable m_RequestUpdateFlushableDisposable;
        /// <summary>
        /// Number of open batches. While it is above zero, new queries stay in the buffer.
        /// </summary>
        private int m_BatchedConfigurationDepth = 0;
        /// <summary>
        /// A 0/1 flag that Exchange sets and nothing resets, so the refresh loop starts at most
        /// once per instance.
        /// </summary>
        private int m_IsProcessAllTaskStarted = 0;

        
        public ServiceDiscoveryDriver(
             ISectionUpdater sectionUpdater
            ,ServiceDiscoveryControlsRelay controlsRelay
            ,IConfigurationDiscoverer configurationDiscoverer
            ,IServiceDiscoveryCache serviceDiscoveryCache
            ,ICalendarTimeService calendarTimeService
        )
        {
            m_SectionUpdater =                   Check.NotNull(sectionUpdater,                nameof(sectionUpdater));
            m_ControlsRelay =                    Check.NotNull(controlsRelay,                 nameof(controlsRelay));
            m_ConfigurationDiscoverer =          Check.NotNull(configurationDiscoverer,       nameof(configurationDiscoverer));
            m_ServiceDiscoveryCache =            Check.NotNull(serviceDiscoveryCache,         nameof(serviceDiscoveryCache));
            m_CalendarTimeService =              Check.NotNull(calendarTimeService,           nameof(calendarTimeService));

            m_ServiceDiscoveryTaskQueue = TaskQueueFactory.CreateWithLogging(nameof(m_ServiceDiscoveryTaskQueueOwnership), out m_ServiceDiscoveryTaskQueueOwnership);
            m_ProcessAllTaskQueue = TaskQueueFactory.CreateWithLogging(nameof(m_ProcessAllTaskQueueOwnership), out m_ProcessAllTaskQueueOwnership);
        }


        public void Initialize()
        {
            // This first subscription receives collections of buffered queries each time the
            // buffer is flushed.
            m_DisposeHandle.Add(
                m_ControlsRelay.Observable
                .Buffer(out m_RequestUpdateFlushableDisposable)
                .Subscribe(RequestSectionUpdate));

            m_ServiceDiscoveryTaskQueue
                .WithOperationName(nameof(Initialize))
                .Enqueue(
                    async token =>
                    {
                        await Task.Delay(InitialProcessQueriesThreshold, token).ConfigureAwait(false);
                        
                        // Releases the queries gathered during the startup delay. The second
                        // subscription then makes each later query trigger a flush, unless a batch
                        // is open.
                        m_RequestUpdateFlushableDisposable.Flush();
                        m_DisposeHandle.Add(
                            m_ControlsRelay.Observable
                                .Subscribe(ProcessOnBatchedConfiguration));
                    });
        }


        private void ProcessOnBatchedConfiguration(SectionParametersQuery query)
        {
            // A volatile read, because OpenBatch and batch disposal change the depth from other
            // threads.
            if (Read(ref m_BatchedConfigurationDepth) == 0)
            {
                m_RequestUpdateFlushableDisposable.Flush();
            }
        }

                                                                                          
        private void RequestSectionUpdate(IReadOnlyCollection<SectionParametersQuery> queryKeys)
        {
            // An empty flush schedules no drain.
            if (queryKeys.Count > 0)
            {
                foreach (var query in queryKeys)
                {
                    // A request-all query becomes one query per consumed section, each with the
                    // request's reason. For example, a request-all with reason R while sections A
                    // and B are consumed enqueues A(R) and B(R).
                    if (ServiceDiscoveryControlsRelay.IsRequestAllQuery(query))
                    {
                        foreach (var consumedSection in m_SectionUpdater.CurrentlyConsumedSections)
                        {
                            m_SectionParametersQueries.Enqueue(consumedSection with { Reason = query.Reason }); 
                        }
                    }
                    else
                    {
                        m_SectionParametersQueries.Enqueue(query);
                    }
                }
                
                m_ServiceDiscoveryTaskQueue
                    .WithOperationName(nameof(ProcessOnBatchedConfiguration))
                    .EnqueueSafe(
                        async cancellationToken =>
                        {
                            using (await m_Lock.LockAsync(cancellationToken).ConfigureAwait(false))
                            {
                                // Distinct uses the query's value equality, so the same section
                                // asked for twice with the same reason is updated once. An earlier
                                // drain may already have taken every queued query, which is why
                                // the result can be empty.
                                var collectedSectionsToUpdate = ExtractQueries().Distinct().ToArray();

                                if (collectedSectionsToUpdate.Length > 0)
                                {
                                    await m_SectionUpdater.UpdateSections(collectedSectionsToUpdate, cancellationToken).ConfigureAwait(false);
                                    // Runs only after a non-empty update, so the periodic loop
                                    // starts only after at least one real section update.
                                    TryStartProcessAllTask();
                                }
                            }
                        }).ConfigureAwait(false);
            }
        }
        

        private IEnumerable<SectionParametersQuery> ExtractQueries()
        {
            while (m_SectionParametersQueries.TryDequeue(out var parametersQuery))
                yield return parametersQuery;
        }


        private bool TryStartProcessAllTask()
        {
            // Exchange returns the previous value, so only the first caller sees 0 and schedules
            // the loop.
            if (Exchange(ref m_IsProcessAllTaskStarted, 1) == 0)
            {
                m_ProcessAllTaskQueue
                    .WithOperationName(nameof(TryStartProcessAllTask))
                    .EnqueueSafe(ProcessAllSections);
                return true;
            }

            return false;
        }


        private async Task ProcessAllSections(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                // The delay comes before the work, so the first periodic pass runs one full
                // interval after the loop starts.
                await Task.Delay(m_SectionUpdater.UpdateInterval, cancellationToken).ConfigureAwait(false);

                using (await m_Lock.LockAsync(cancellationToken).ConfigureAwait(false))
                {
                    // Each consumed section gets the periodic-refresh reason, and only the
                    // sections that are missing from the cache or expired are kept.
                    var allUpdatableSections = m_SectionUpdater.CurrentlyConsumedSections
                        .Select(section => section with { Reason = ProcessQueriesReason })
                        .Where(IsTimeToUpdate)
                        .ToArray();

                    await m_SectionUpdater.UpdateSections(allUpdatableSections, cancellationToken).ConfigureAwait(false);
                }
            }
        }


        public async ValueTask DisposeAsync()
        {
            // Subscriptions are removed first, so no new drains are scheduled while the task
            // queues shut down.
            m_DisposeHandle.Dispose();
            await m_ServiceDiscoveryTaskQueueOwnership.DisposeAsync().ConfigureAwait(false);
            await m_ProcessAllTaskQueueOwnership.DisposeAsync().ConfigureAwait(false);
        }


        public void Dispose()
        {
            m_DisposeHandle.Dispose();
            m_ServiceDiscoveryTaskQueueOwnership.Dispose();
            m_ProcessAllTaskQueueOwnership.Dispose();
        }


        public IDisposable OpenBatch()
        {
            Increment(ref m_BatchedConfigurationDepth);
            // Disposing the returned handle closes this batch.
            return Disposable.Create(OnBatchedConfigurationClose);
        }

        private void OnBatchedConfigurationClose()
        {
            // After decrementing, the buffer is flushed whatever depth remains. Queries held back
            // during the batch are then sent.
            Decrement(ref m_BatchedConfigurationDepth);
            m_RequestUpdateFlushableDisposable?.Flush();
        }


        public IObservable<IRawSection> GetObservable(SectionKey key, Reason reason, Action<IServiceDiscoveryParametersBuilder> buildParametersAction)
        {
            // Passes the call straight to the wrapped discoverer, with no batching.
            return m_ConfigurationDiscoverer.GetObservable(key, reason, buildParametersAction);
        }


        private bool IsTimeToUpdate(
            SectionParametersQuery parametersQuery
        )
        {
            // True when the cache has no entry for this key and these parameters, or when the
            // entry's custom data says it has expired by calendar time.
            return !m_ServiceDiscoveryCache.TryGetCachedSection(
                        parametersQuery.SectionKey
                        ,parametersQuery.Parameters
                        ,out var rawSection)
                    || rawSection.CustomData.IsExpired(m_CalendarTimeService);
        }
    }
}
