/*
 * An observable source for one section query that counts its observers and raises Subscribed when
 * the count rises from zero to one and Unsubscribed when it falls back to zero, so an owner can
 * start and stop work for that query on demand. Output is this source passed through Replay(1),
 * which keeps the latest section.
 */
using Foundation.Annotations;
using Foundation.Common.Reactive;
using System;
using System.Threading;

namespace Foundation.ServiceDiscovery.Internal
{
    internal sealed class RawSectionObservable : ObservableSource<IRawSection>
    {
        /// <summary>
        /// Updated only with Interlocked, so concurrent subscribe and unsubscribe calls keep an
        /// exact count.
        /// </summary>
        private int subscribersCounter;
        private readonly SectionParametersQuery key;
        private readonly IObservable<IRawSection> toLatestObservable;

        public RawSectionObservable(SectionParametersQuery key)
        {
            Check.NotNull(key, nameof(key));
            this.key = key;
            this.toLatestObservable = this.Replay(1);
        }

        public event EventHandler Subscribed;

        public event EventHandler Unsubscribed;

        public SectionParametersQuery Key
        {
            get { return this.key; }
        }

        public IObservable<IRawSection> Output
        {
            get { return this.toLatestObservable; }
        }

        protected override void ObserverSubscribed(IObserver<IRawSection> observer)
        {
            // Example: the first observer moves the count from 0 to 1 and raises Subscribed; a
            // second moves it to 2 and raises nothing. The event fires before the base class
            // registers the observer.
            if (Interlocked.Increment(ref this.subscribersCounter) == 1)
            {
                this.Subscribed?.Invoke(this, EventArgs.Empty);
            }

            base.ObserverSubscribed(observer);
        }

        protected override void ObserverUnsubscribed(IObserver<IRawSection> observer)
        {
            // Example: with two observers, the first to leave moves the count to 1 and raises
            // nothing; the last moves it to 0 and raises Unsubscribed.
            if (Interlocked.Decrement(ref this.subscribersCounter) == 0)
            {
                this.Unsubscribed?.Invoke(this, EventArgs.Empty);
            }

            base.ObserverUnsubscribed(observer);
        }
    }
}
