using System;
using Foundation.Annotations;

namespace Foundation.Common.Reactive
{
    /// <summary>Observables made from nothing or from an event.</summary>
    public static class Observable
    {
        /// <summary>Completes at once, with no value.</summary>
        public static IObservable<T> Empty<T>()
        {
            return new AnonymousObservable<T>(observer =>
            {
                observer.OnCompleted();
                return new ActionDisposable(() => { });
            });
        }

        /// <summary>
        /// Each raise of the event is a value; the handler is attached for each subscription and
        /// detached when it is disposed.
        /// </summary>
        public static IObservable<TEventArgs> FromEvent<TEventArgs>(Action<EventHandler<TEventArgs>> addHandler, Action<EventHandler<TEventArgs>> removeHandler)
        {
            Check.NotNull(addHandler, nameof(addHandler));
            Check.NotNull(removeHandler, nameof(removeHandler));

            return new AnonymousObservable<TEventArgs>(observer =>
            {
                EventHandler<TEventArgs> handler = (sender, args) => observer.OnNext(args);
                addHandler(handler);
                return new ActionDisposable(() => removeHandler(handler));
            });
        }
    }
}
