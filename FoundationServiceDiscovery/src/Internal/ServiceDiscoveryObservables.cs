/*
 * Keeps one shared RawSectionObservable per section query, built on demand and dropped once it
 * raises Unsubscribed. GetObservable creates or reuses an entry in a concurrent store, and each
 * observable it creates has its Subscribed and Unsubscribed events wired back to this class. A
 * subscription asks the service discovery controls for a section update under the observable's
 * key. An unsubscription unhooks both events, removes the key and completes the observable, so the
 * next GetObservable for that key builds a new one.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Common.Diagnostics;
using NLog;

namespace Foundation.ServiceDiscovery.Internal
{
    [AutoInject]
    internal sealed class ServiceDiscoveryObservables
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly IServiceDiscoveryControls _serviceDiscoveryControls;
        private readonly ConcurrentDictionary<SectionParametersQuery, RawSectionObservable> _store;

        public ServiceDiscoveryObservables([NotNull] IServiceDiscoveryControls serviceDiscoveryControls)
        {
            Check.NotNull(serviceDiscoveryControls, nameof(serviceDiscoveryControls));

            _serviceDiscoveryControls = serviceDiscoveryControls;
            // Keys that compare equal under AnyReasonComparer share a single observable, even when
            // the query objects differ.
            _store = new ConcurrentDictionary<SectionParametersQuery, RawSectionObservable>(SectionParametersQuery.AnyReasonComparer);
        }

        /// <summary>
        /// A live projection over the concurrent store, so it can be enumerated while entries are
        /// being added or removed elsewhere.
        /// </summary>
        public IEnumerable<RawSectionObservable> ActiveObservables => _store.Select(static pair => pair.Value);

        [NotNull]
        public RawSectionObservable GetObservable([NotNull] SectionParametersQuery sectionObservableKey)
        {
            Check.NotNull(sectionObservableKey, nameof(sectionObservableKey));

            RawSectionObservable? newObservable = null;

            // GetOrAdd may run the factory on several racing threads for the same key but stores
            // only one result. newObservable records the instance that this call built, if it
            // built one.
            RawSectionObservable observable = _store.GetOrAdd(sectionObservableKey, p => newObservable = CreateObservable(p));

            // A built instance that lost the race is detached and completed, so it never triggers
            // update requests or store removals.
            if (newObservable != null && !ReferenceEquals(newObservable, observable))
            {
                newObservable.Subscribed -= HandleSubscribed;
                newObservable.Unsubscribed -= HandleUnsubscribed;
                newObservable.Completed();
            }

            return observable;
        }

        private RawSectionObservable CreateObservable(SectionParametersQuery e)
        {
            var observable = new RawSectionObservable(e);

            observable.Subscribed += HandleSubscribed;
            observable.Unsubscribed += HandleUnsubscribed;

            return observable;
        }

        private void HandleSubscribed(object sender, EventArgs e)
        {
            var observable = (RawSectionObservable)sender;
            // Consistency check only: the error is logged and reported, but the update request
            // below is still sent.
            if (!_store.TryGetValue(observable.Key, out RawSectionObservable? removed) || observable != removed)
            {
                Logger.Error("{Source}: Unexpected, observable {Key} doesn't found on store", nameof(ServiceDiscoveryObservables), observable.Key);
                ExceptionPolicy.ReportException(new ExceptionInfo($"Unexpected, observable {observable.Key} doesn't found on store"));
            }

            _serviceDiscoveryControls.RequestSectionsUpdate(observable.Key);
        }

        /// <summary>
        /// Runs when the last subscriber leaves. Removal is by
        /// key, so a later observable under an equal key would be removed too.
        /// </summary>
        private void HandleUnsubscribed(object sender, EventArgs e)
        {
            var observable = (RawSectionObservable)sender;
            observable.Subscribed -= HandleSubscribed;
            observable.Unsubscribed -= HandleUnsubscribed;

            _store.TryRemove(observable.Key, out _);

            // Completion comes after removal, so a caller reaching GetObservable during completion
            // gets a fresh entry rather than this one.
            observable.Completed();
        }
    }
}
