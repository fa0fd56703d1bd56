/*
 * Tracks whether MSI products are installed and pushes that state to callbacks registered per
 * product ID, using one change-notification driver at a time from an ordered list. Initialize
 * starts the first driver, and each EventFired from the active driver rechecks every subscribed
 * product through the package detector. When the active driver reports DriverFailed, a background
 * task disposes it and starts the next one. Once the list runs out, no driver runs and an error is
 * logged. Subscribing reports the current state at once, and the returned disposable removes the
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Threading;
using Foundation.Composition;
using Microsoft.Extensions.Logging;

namespace Foundation.SystemInstallation.Msi
{
    internal class MsiWatcher : IMsiWatcher, IInitializable, IDisposable
    {
        private readonly ILogger m_logger;
        private readonly IMsiPackageDetector m_packageDetector;
        /// <summary>
        /// A linked list lets failover move from the current node to its Next without index
        /// bookkeeping.
        /// </summary>
        private readonly LinkedList<IMsiWatcherDriver> m_drivers;
        /// <summary>
        /// An entry is removed when its last callback unsubscribes, so every key present has at
        /// least one callback, and UpdateSubscriber can index by key directly.
        /// </summary>
        private readonly Dictionary<Guid, List<Action<bool>>> m_subscribers = new Dictionary<Guid, List<Action<bool>>>();
        /// <summary>
        /// Guards the dictionary and every callback invocation, so callbacks run while this lock is
        /// held.
        /// </summary>
        private readonly object m_subscribersLockObject = new object();
        /// <summary>
        /// Guards driver switching separately, so rechecking subscribers and failing over do not
        /// block each other.
        /// </summary>
        private readonly object m_stateUpdateLock = new object();
        /// <summary>
        /// Holds the failover tasks started by HandleDriverFailed, and is disposed together with
        /// the driver.
        /// </summary>
        private readonly TaskPool m_updateTaskPool = new TaskPool();
        private LinkedListNode<IMsiWatcherDriver> m_currentDriver;
        /// <summary>
        /// True only until the first UpdateState picks the first driver; every later call advances
        /// to the next node.
        /// </summary>
        private bool m_startDriver = true;

        public MsiWatcher(
            ILogger<MsiWatcher> logger,
            IMsiPackageDetector packageDetector,
            [NotNull] IEnumerable<IMsiWatcherDriver> drivers)
        {
            Check.NotNull(
                value: logger,
                parameterName: nameof(logger));
            Check.NotNull(
                value: packageDetector,
                parameterName: nameof(packageDetector));
            Check.NotNull(
                value: drivers,
                parameterName: nameof(drivers));
            m_logger = logger;
            m_packageDetector = packageDetector;
            m_drivers = new LinkedList<IMsiWatcherDriver>(collection: drivers);
        }

        /// <inheritdoc />
        public void Initialize()
        {
            UpdateState();
        }

        /// <inheritdoc />
        public void Dispose()
        {
            DisposeDriver();
            m_updateTaskPool.Dispose();
        }

        /// <inheritdoc />
        public IDisposable SubscribeInstalled(Guid projectId, Action<bool> callback)
        {
            lock (m_subscribersLockObject)
            {
                //Subscribe
                if (!m_subscribers.TryGetValue(
                        key: projectId,
                        value: out var subscribers))
                {
                    subscribers = new List<Action<bool>>(capacity: 1);
                    m_subscribers.Add(
                        key: projectId,
                        value: subscribers);
                }

                // Adding the same callback twice makes it fire twice. Each disposable then removes
                // one occurrence, since List.Remove removes the first match.
                subscribers.Add(item: callback);

                //Update subscriber.
                UpdateSubscriber(
                    projectId: projectId);
            }

            // The closure captures this flag, so disposing the same subscription a second time
            // does nothing.
            var unsubscribeCalled = false;
            return Disposable.Create(
                dispose: () =>
                {
                    lock (m_subscribersLockObject)
                    {
                        if (unsubscribeCalled)
                        {
                            return;
                        }

                        unsubscribeCalled = true;

                        var callbacks = m_subscribers[key: projectId];
                        callbacks.Remove(item: callback);

                        if (callbacks.Count == 0)
                        {
                            m_subscribers.Remove(key: projectId);
                        }
                    }
                });
        }

        private void UpdateSubscriber(Guid projectId)
        {
            lock (m_subscribersLockObject)
            {
                var isInstalled = m_packageDetector.TryGetMsiPackage(
                    productId: projectId,
                    msiPackage: out _);
                m_logger.LogDebug(
                    message: "Installation status of product '{uuid}' is '{installed}'.",
                    args: new object[] { projectId, isInstalled });

                foreach (var callback in m_subscribers[key: projectId])
                {
                    callback(obj: isInstalled);
                }
            }
        }

        private void HandleStateUpdateRequested(object sender, EventArgs e)
        {
            lock (m_subscribersLockObject)
            {
                //Update subscriber state
                foreach (var projectId in m_subscribers.Keys.ToArray())
                {
                    UpdateSubscriber(
                        projectId: projectId);
                }
            }
        }

        private void HandleDriverFailed(object sender, EventArgs e)
        {
            // Failover runs on a pool thread rather than inside the failing driver's own event
            // raise.
            m_updateTaskPool.AddTask(task: Task.Run(
                action: UpdateState));
        }

        private void UpdateState()
        {
            lock (m_stateUpdateLock)
            {
                // The old driver is unsubscribed and disposed before the next one is chosen, so
                // its late events no longer reach the handlers.
                DisposeDriver();

                // For drivers A, B and C: Initialize picks A, the first failure picks B, the
                // second picks C, and the third yields null.
                m_currentDriver = m_startDriver
                    ? m_drivers.First
                    : m_currentDriver?.Next;

                m_startDriver = false;

                SetupDriver();
            }
        }

        private void DisposeDriver()
        {
            lock (m_stateUpdateLock)
            {
                if (m_currentDriver == null)
                {
                    return;
                }

                m_currentDriver.Value.EventFired -= HandleStateUpdateRequested;
                m_currentDriver.Value.DriverFailed -= HandleDriverFailed;
                m_currentDriver.Value.Dispose();
            }
        }

        private void SetupDriver()
        {
            lock (m_stateUpdateLock)
            {
                // Reached when the drivers list is empty or every driver has failed. Subscribers
                // then keep their last reported state.
                if (m_currentDriver == null)
                {
                    m_logger
                        .LogError(
                            message:
                            "Couldn't setup the next driver because there's no driver active. State sync is broken.");
                    return;
                }

                m_currentDriver.Value.EventFired += HandleStateUpdateRequested;
                m_currentDriver.Value.DriverFailed += HandleDriverFailed;
                m_currentDriver.Value.Start();
                m_logger
                    .LogInformation(
                        message: "State synchronization successful with '{driver}'.",
                        args: m_currentDriver.Value.GetType().Name);
            }
        }
    }
}
