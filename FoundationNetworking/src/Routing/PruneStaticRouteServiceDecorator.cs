/*
 * Wraps another static route service so that routes added through it are removed again when this
 * decorator is disposed, or at the next Initialize if disposal never ran. Each successful AddRoute
 * records the route in an in-memory set and queues a write of that set to the "routes" container.
 * Initialize queues deletion of whatever routes were stored last time. Disposal stores the pending
 * set and then deletes those routes through the wrapped service. All storage and deletion work
 * goes through the task queue, and m_SyncRoot guards the set.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data.Persistence;
using Foundation.Common.Networking;
using Foundation.Common.Threading;
using Foundation.Composition;

namespace Foundation.Networking.Routing
{
    internal sealed class PruneStaticRouteServiceDecorator : IStaticRouteService, IInitializable, IAsyncDisposable, IDisposable
    {
        public PruneStaticRouteServiceDecorator([NotNull] IStaticRouteService baseService, [NotNull] IDataContainer dataContainer)
        {
            Check.NotNull(baseService, "baseService");
            Check.NotNull(dataContainer, "dataContainer");

            m_BaseService = baseService;
            // The data container's "routes" child is opened here and closed in Dispose or
            // DisposeAsync. The set is then stored under the "routes" key inside it.
            m_StorageContainer = dataContainer.Open("routes");
            // The ownership token is disposed only after the final disposal work item has
            // completed.
            m_TaskQueue = TaskQueueFactory.CreateWithLogging("PruneStaticRouteService", out m_PruneRoutesTaskQueueOwnershipToken);
            m_NewRoutes = new HashSet<StaticRouteEntry>();
            m_SyncRoot = new object();
        }

        #region IStaticRouteService Members

        public void Initialize()
        {
            m_TaskQueue.WithOperationName("ApplyStoredRoutes").Enqueue(DeleteStoredRoutes);
        }

        public bool AddRoute(IPNetworkPrefix destinationNetwork, IPAddress gateway, NetworkInterfaceIndex interfaceIndex, Int32 metric)
        {
            if (m_BaseService.AddRoute(destinationNetwork, gateway, interfaceIndex, metric))
            {
                // Only routes that the wrapped service reports as added are tracked, so a failed
                // add leaves nothing for disposal to delete.
                HandleRouteAdded(destinationNetwork, gateway, interfaceIndex);
                return true;
            }
            else
                return false;
        }

        public bool DeleteRoute(IPNetworkPrefix destinationNetwork, IPAddress gateway, NetworkInterfaceIndex interfaceIndex)
        {
            if (m_BaseService.DeleteRoute(destinationNetwork, gateway, interfaceIndex))
            {
                HandleRouteRemoved(destinationNetwork, gateway, interfaceIndex);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// The Interlocked exchange lets only the first call to either DisposeAsync or Dispose run
        /// cleanup; later calls return at once.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            if (Interlocked.Exchange(ref m_IsDisposed, 1) == 0)
            {
                await m_TaskQueue.WithOperationName("DisposePruneStaticRouteService").Enqueue(() =>
                {
                    // Storing first writes routes that were added but not yet written, so the
                    // following delete also covers them.
                    StorePendingRoutes();
                    DeleteStoredRoutes();
                }).ConfigureAwait(false);

                // The queue owner and the container are released only after the awaited work item
                // ends, because that item still reads and writes the container.
                await m_PruneRoutesTaskQueueOwnershipToken.DisposeAsync().ConfigureAwait(false);

                m_StorageContainer.Dispose();
            }
        }

        public void Dispose()
        {
            if (Interlocked.Exchange(ref m_IsDisposed, 1) == 0)
            {
                // This does the same work as DisposeAsync but blocks the calling thread until the
                // queued item finishes.
                m_TaskQueue.WithOperationName("DisposePruneStaticRouteService").Enqueue(() => { StorePendingRoutes(); DeleteStoredRoutes(); }).GetAwaiter().GetResult();
                m_PruneRoutesTaskQueueOwnershipToken.Dispose();
                m_StorageContainer.Dispose();
            }
        }

        #endregion

        private void DeleteStoredRoutes()
        {
            // If nothing has been stored yet, TryReadAny fails and no route is deleted. The result
            // of each DeleteRoute call is ignored.
            if (m_StorageContainer.TryReadAny("routes", out ICollection<StaticRouteEntry> routes))
                foreach (StaticRouteEntry route in routes)
                    m_BaseService.DeleteRoute(route.DestinationNetwork, route.Gateway, route.InterfaceIndex);
        }

        private void HandleRouteAdded(IPNetworkPrefix destinationNetwork, IPAddress gateway, NetworkInterfaceIndex interfaceIndex)
        {
            StaticRouteEntry key = new StaticRouteEntry(destinationNetwork, gateway, interfaceIndex);
            lock (m_SyncRoot)
                m_NewRoutes.Add(key);

            // A store is queued on every add. Each store writes the whole current set, not just
            // the new route.
            m_TaskQueue.WithOperationName("StoreStaticRoutes").Enqueue(StorePendingRoutes);
        }

        /// <summary>
        /// No store is queued here, so the stored list keeps the route until a later add or
        /// disposal writes the set again.
        /// </summary>
        private void HandleRouteRemoved(IPNetworkPrefix destinationNetwork, IPAddress gateway, NetworkInterfaceIndex interfaceIndex)
        {
            StaticRouteEntry key = new StaticRouteEntry(destinationNetwork, gateway, interfaceIndex);
            lock (m_SyncRoot)
                m_NewRoutes.Remove(key);
        }

        private void StorePendingRoutes()
        {
            // Writing under the lock keeps adds and removes from changing the set while it is
            // being written.
            lock (m_SyncRoot)
                m_StorageContainer.TryWriteAny("routes", m_NewRoutes);
        }

        #region Private Fields

        [NotNull]
        private readonly IStaticRouteService m_BaseService;

        [NotNull]
        private readonly IDataContainer m_StorageContainer;

        [NotNull]
        private readonly ITaskQueue m_TaskQueue;

        [NotNull]
        private readonly ITaskQueueOwnershipToken m_PruneRoutesTaskQueueOwnershipToken;

        [NotNull]
        private readonly HashSet<StaticRouteEntry> m_NewRoutes;

        [NotNull]
        private readonly Object m_SyncRoot;

        private Int32 m_IsDisposed;

        #endregion

    }
}
