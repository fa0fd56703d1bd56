/*
 * Forwards domain lists from any attached source through a single observable that
 * ICdmsDomainsSource consumers subscribe to. Consumers can therefore subscribe before a source is
 * attached. Attach subscribes the relay to the given source and returns that subscription, and
 * disposing it detaches the source.
 */
using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.BuildTime;
using Foundation.Common.Reactive;

namespace Foundation.ServiceDiscovery.Internal.Web
{
    [AutoInject(RuntimeScope.LifecycleScope)]
    [LifetimeScopedLifestyle(typeof(Withdrawal.Singleton))]
    [ConditionalOnAssembly(Assembly.Families.Premium)]
    internal sealed class CdmsDomainsRelay : ICdmsDomainsSource
    {
        private readonly RelayObservable<IReadOnlyCollection<Uri>> _observable;

        public CdmsDomainsRelay()
        {
            _observable = new RelayObservable<IReadOnlyCollection<Uri>>();
        }

        public IObservable<IReadOnlyCollection<Uri>> DomainsObservable => _observable;

        public IDisposable Attach([NotNull] IObservable<IReadOnlyCollection<Uri>> observable)
        {
            Check.NotNull(observable, nameof(observable));

            return observable.Subscribe(_observable);
        }
    }
}
