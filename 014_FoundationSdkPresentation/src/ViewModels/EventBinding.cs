using System;
using Foundation.Annotations;
using Foundation.Common;

namespace Foundation.Sdk.Presentation.ViewModels
{
    /// <summary>
    /// Subscribes a handler to an event at once; disposing the result unsubscribes it.
    /// </summary>
    public static class EventBinding
    {
        /// <summary>
        /// The wrapper delegate is kept so that remove gets the very instance add received. A new
        /// lambda there would not unsubscribe.
        /// </summary>
        public static IDisposable Bind(Action<EventHandler> add, Action<EventHandler> remove, Action handler)
        {
            Check.NotNull(add, nameof(add));
            Check.NotNull(remove, nameof(remove));
            Check.NotNull(handler, nameof(handler));

            EventHandler eventHandler = (sender, e) => handler();
            add(eventHandler);
            return Disposable.Create(() => remove(eventHandler));
        }

        /// <summary>
        /// Same as above for events with typed arguments; the sender is dropped.
        /// </summary>
        public static IDisposable Bind<TEventArgs>(Action<EventHandler<TEventArgs>> add, Action<EventHandler<TEventArgs>> remove, Action<TEventArgs> handler)
        {
            Check.NotNull(add, nameof(add));
            Check.NotNull(remove, nameof(remove));
            Check.NotNull(handler, nameof(handler));

            EventHandler<TEventArgs> eventHandler = (sender, e) => handler(e);
            add(eventHandler);
            return Disposable.Create(() => remove(eventHandler));
        }
    }
}
