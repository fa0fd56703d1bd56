/*
 * Turns update requests into a stream of section queries. Specific queries are pushed one at a
 * time, while a request with only a reason becomes one request-all query with SectionKey.None and
 * empty parameters, which IsRequestAllQuery recognizes.
 */
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Reactive;
using System;
using System.Collections.Generic;

namespace Foundation.ServiceDiscovery.Internal
{
    internal sealed class ServiceDiscoveryControlsRelay : IServiceDiscoveryControls
    {
        /// <summary>
        /// Replays the queries pushed before anyone subscribed once, so a subscriber that arrives
        /// after a push still sees them.
        /// </summary>
        private readonly ReplayOnceObservableSource<SectionParametersQuery> observableSource = new ReplayOnceObservableSource<SectionParametersQuery>();

        public IObservable<SectionParametersQuery> Observable
        {
            get { return this.observableSource; }
        }

        public static bool IsRequestAllQuery(SectionParametersQuery query)
        {
            Check.NotNull(query, nameof(query));
            // Needs both the empty parameters and SectionKey.None; a query with either one set
            // counts as specific.
            return query.Parameters == ServiceDiscoveryParameters.Empty && query.SectionKey == SectionKey.None;
        }

        void IServiceDiscoveryControls.RequestSectionsUpdate(IReadOnlyCollection<SectionParametersQuery> queryKeys)
        {
            Check.NotNull(queryKeys, nameof(queryKeys));
            // Queries are pushed in the collection's enumeration order; an empty collection pushes
            // nothing.
            foreach (var item in queryKeys)
            {
                this.observableSource.Push(item);
            }
        }

        public void RequestSectionsUpdate(Reason reason)
        {
            Check.NotNull(reason, nameof(reason));
            // The reason rides on the request-all query so subscribers can see why all sections
            // were requested.
            this.observableSource.Push(new SectionParametersQuery(SectionKey.None, ServiceDiscoveryParameters.Empty) { Reason = reason });
        }
    }
}
