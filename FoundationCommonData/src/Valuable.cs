using System;
using System.Diagnostics;
using Foundation.Annotations;
using Foundation.Common.Extensions;
using Newtonsoft.Json;
using NLog;

namespace Foundation.Common.Data
{
    /// <summary>
    /// Represents an instance of <see cref="Valuable{T}"/> that was built from an arbitrary instance of <see cref="IValuable{T}"/>.
    /// </summary>
    /// <typeparam name="T">The type of value.</typeparam>
    [DebuggerDisplay("Value = {Value}")]
    internal sealed class ReadOnlyValuableAdapter<T> : Valuable<T>
    {
        #region Fields

        /// <summary>
        /// The value provider.
        /// </summary>
        private readonly IValuable<T> _valuable;

        /// <summary>
        /// The value-changed event proxy.
        /// </summary>
        private readonly RefCountEventProxy<ValueEventArgs<T>> _valueChanged;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadOnlyValuableAdapter{T}" /> class.
        /// </summary>
        /// <param name="valuable">The value provider. Must be not null.</param>
        public ReadOnlyValuableAdapter(IValuable<T> valuable)
        {
            Check.NotNull(valuable, nameof(valuable));

            _valuable = valuable;
            // The proxy holds the single handler that is attached to the wrapped valuable.
            // Handlers on this adapter therefore see the adapter as sender, not the wrapped
            // object.
            _valueChanged = new RefCountEventProxy<ValueEventArgs<T>>(OnSubscribe, OnUnsubscribe, this);
        }

        #endregion

        #region Instance Properties

        public override T Value
        {
            // Reads always pass through, so the adapter reflects the current value of the wrapped
            // valuable.
            get => _valuable.Value;
            // The adapter is read-only. Every assignment throws, even when the new value equals
            // the current one.
            set => throw new InvalidOperationException();
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the value of the valuable has changed.
        /// </summary>
        public override event EventHandler<ValueEventArgs<T>> ValueChanged
        {
            // Subscribers are counted by the proxy. Only the first subscription attaches to the
            // wrapped valuable.
            add => _valueChanged.Event += value;
            remove => _valueChanged.Event -= value;
        }

        #endregion

        #region Event Subscription

        private void OnSubscribe(EventHandler<ValueEventArgs<T>> eventHandler)
        {
            // This receives the proxy's own handler, not the caller's handler. The wrapped
            // valuable therefore holds at most one handler from this adapter.
            _valuable.ValueChanged += eventHandler;
        }

        private void OnUnsubscribe(EventHandler<ValueEventArgs<T>> eventHandler)
        {
            // This detaches the same proxy handler that OnSubscribe attached. It runs when the
            // count reaches zero.
            _valuable.ValueChanged -= eventHandler;
        }

        #endregion
    }

    /// <summary>
    /// Represents an event proxy that tracks the subscription.
    /// </summary>
    internal sealed class RefCountEventProxy
    {
        #region Fields

        /// <summary>
        /// The object that should be used as the sender.
        /// </summary>
        private readonly object _sender;

        /// <summary>
        /// The event subscriber.
        /// </summary>
        private readonly RefCountEventSubscriber _subscriber;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="RefCountEventProxy" /> class.
        /// </summary>
        /// <param name="subscribe">
        /// The callback that subscribes to the event.
        /// The first parameter is the event handler being subscribed.
        /// Must be not null.
        /// </param>
        /// <param name="unsubscribe">
        /// The callback that unsubscribes to the event.
        /// The first parameter is the event handler being unsubscribed.
        /// Must be not null.
        /// </param>
        /// <param name="sender">The object that should be used as the sender.</param>
        public RefCountEventProxy(Action<EventHandler> subscribe, Action<EventHandler> unsubscribe, object sender)
        {
            Check.NotNull(subscribe, nameof(subscribe));
            Check.NotNull(unsubscribe, nameof(unsubscribe));

            _sender = sender;
            // Both callbacks pass the same HandleEvent delegate. Because of this, unsubscribe
            // removes exactly what subscribe attached.
            _subscriber = new RefCountEventSubscriber(
                subscriber => subscribe(HandleEvent),
                subscriber => unsubscribe(HandleEvent)
            );
        }

        #endregion

        #region Event Handling

        private void HandleEvent(object sender, EventArgs args)
        {
            // The incoming sender is dropped and replaced with the configured sender before the
            // event is raised again.
            _subscriber.RaiseEvent(_sender, args);
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the related event occurs.
        /// </summary>
        public event EventHandler Event
        {
            add => _subscriber.Event += value;
            remove => _subscriber.Event -= value;
        }

        #endregion
    }

    /// <summary>
    /// Represents an event proxy that tracks the subscription.
    /// </summary>
    /// <typeparam name="TArgs">The type of event arguments.</typeparam>
    internal sealed class RefCountEventProxy<TArgs> where TArgs : EventArgs
    {
        #region Fields

        /// <summary>
        /// The object that should be used as the sender.
        /// </summary>
        private readonly object _sender;

        /// <summary>
        /// The event subscriber.
        /// </summary>
        private readonly RefCountEventSubscriber<TArgs> _subscriber;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="RefCountEventProxy{TArgs}" /> class.
        /// </summary>
        /// <param name="subscribe">
        /// The callback that subscribes to the event.
        /// The first parameter is the event handler being subscribed.
        /// Must be not null.
        /// </param>
        /// <param name="unsubscribe">
        /// The callback that unsubscribes to the event.
        /// The first parameter is the event handler being unsubscribed.
        /// Must be not null.
        /// </param>
        /// <param name="sender">The object that should be used as the sender.</param>
        public RefCountEventProxy(Action<EventHandler<TArgs>> subscribe, Action<EventHandler<TArgs>> unsubscribe, object sender)
        {
            Check.NotNull(subscribe, nameof(subscribe));
            Check.NotNull(unsubscribe, nameof(unsubscribe));

            _sender = sender;
            // Both callbacks pass the same HandleEvent delegate. Because of this, unsubscribe
            // removes exactly what subscribe attached.
            _subscriber = new RefCountEventSubscriber<TArgs>(
                subscriber => subscribe(HandleEvent),
                subscriber => unsubscribe(HandleEvent)
            );
        }

        #endregion

        #region Event Handling

        private void HandleEvent(object sender, TArgs args)
        {
            // The incoming sender is dropped and replaced with the configured sender before the
            // event is raised again.
            _subscriber.RaiseEvent(_sender, args);
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the related event occurs.
        /// </summary>
        public event EventHandler<TArgs> Event
        {
            add => _subscriber.Event += value;
            remove => _subscriber.Event -= value;
        }

        #endregion
    }

    /// <summary>
    /// Represents an event subscriber on which subscription to and unsubscription from the event is tracked.
    /// </summary>
    internal sealed class RefCountEventSubscriber
    {
        #region Fields

        private readonly Action<RefCountEventSubscriber> _onSubscribe;

        private readonly Action<RefCountEventSubscriber> _onUnsubscribe;

        private int _refCount;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="RefCountEventSubscriber" /> class.
        /// </summary>
        /// <param name="onSubscribe">The action to be performed when the underlying event is subscribed to.</param>
        /// <param name="onUnsubcribe">The action to be performed when the underlying event is unsubscribed to.</param>
        public RefCountEventSubscriber(Action<RefCountEventSubscriber> onSubscribe, Action<RefCountEventSubscriber> onUnsubcribe)
        {
            Check.NotNull(onSubscribe, nameof(onSubscribe));
            Check.NotNull(onUnsubcribe, nameof(onUnsubcribe));

            _onSubscribe = onSubscribe;
            _onUnsubscribe = onUnsubcribe;
        }

        #endregion

        #region Instance Events

        private event EventHandler Raise;

        #endregion

        #region Methods: Public

        /// <summary>
        /// Raises the subscribed event.
        /// </summary>
        /// <param name="sender">The object that should be used as the sender.</param>
        /// <param name="args">The event arguments.</param>
        public void RaiseEvent(object sender, EventArgs args)
        {
            Raise?.Invoke(sender, args);
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the related event occurs.
        /// </summary>
        public event EventHandler Event
        {
            add
            {
                // Only the change from zero to one subscriber attaches to the underlying event.
                // Later subscribers are only added to Raise.
                if (System.Threading.Interlocked.Increment(ref _refCount) == 1)
                {
                    _onSubscribe(this);
                }

                Raise += value;
            }
            remove
            {
                var before = Raise;
                Raise -= value;
                if (ReferenceEquals(before, Raise))
                {
                    return;
                }

                // Only the change from one to zero subscribers detaches from the underlying event.
                if (System.Threading.Interlocked.Decrement(ref _refCount) == 0)
                {
                    _onUnsubscribe(this);
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Represents an event subscriber on which subscription to and unsubscription from the event is tracked.
    /// </summary>
    /// <typeparam name="TArgs">The type of event arguments.</typeparam>
    internal sealed class RefCountEventSubscriber<TArgs> where TArgs : EventArgs
    {
        #region Fields

        private readonly Action<RefCountEventSubscriber<TArgs>> _onSubscribe;

        private readonly Action<RefCountEventSubscriber<TArgs>> _onUnsubscribe;

        private int _refCount;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="RefCountEventSubscriber{TArgs}" /> class.
        /// </summary>
        /// <param name="onSubscribe">The action to be performed when the underlying event is subscribed to.</param>
        /// <param name="onUnsubscribe">The action to be performed when the underlying event is unsubscribed to.</param>
        public RefCountEventSubscriber(Action<RefCountEventSubscriber<TArgs>> onSubscribe, Action<RefCountEventSubscriber<TArgs>> onUnsubscribe)
        {
            Check.NotNull(onSubscribe, nameof(onSubscribe));
            Check.NotNull(onUnsubscribe, nameof(onUnsubscribe));

            _onSubscribe = onSubscribe;
            _onUnsubscribe = onUnsubscribe;
        }

        #endregion

        #region Instance Events

        private event EventHandler<TArgs> Raise;

        #endregion

        #region Methods: Public

        /// <summary>
        /// Raises the subscribed event.
        /// </summary>
        /// <param name="sender">The object that should be used as the sender.</param>
        /// <param name="args">The event arguments.</param>
        public void RaiseEvent(object sender, TArgs args)
        {
            // With no subscribers, Raise is null and nothing is invoked.
            Raise?.Invoke(sender, args);
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the related event occurs.
        /// </summary>
        public event EventHandler<TArgs> Event
        {
            add
            {
                // Only the change from zero to one subscriber attaches to the underlying event.
                // Later subscribers are only added to Raise.
                if (System.Threading.Interlocked.Increment(ref _refCount) == 1)
                {
                    _onSubscribe(this);
                }

                Raise += value;
            }
            remove
            {
                var before = Raise;
                Raise -= value;
                if (ReferenceEquals(before, Raise))
                {
                    return;
                }

                // Only the change from one to zero subscribers detaches from the underlying event.
                if (System.Threading.Interlocked.Decrement(ref _refCount) == 0)
                {
                    _onUnsubscribe(this);
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Represents an instance of <see cref="Valuable{T}"/> that decorates an arbitrary instance of <see cref="IValuable{T}"/>
    /// but incorporates no-throw policy in the assignment of the value.
    /// </summary>
    /// <typeparam name="T">The type of value.</typeparam>
    internal sealed class SafeSetValuableDecorator<T> : Valuable<T>
    {
        #region Static Fields

        private static readonly NLog.ILogger Logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region Fields

        /// <summary>
        /// The value provider.
        /// </summary>
        private readonly IValuable<T> _valuable;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="SafeSetValuableDecorator{T}" /> class.
        /// </summary>
        /// <param name="valuable">The value provider. Must be not null.</param>
        public SafeSetValuableDecorator(IValuable<T> valuable)
        {
            Check.NotNull(valuable, nameof(valuable));

            _valuable = valuable;
        }

        #endregion

        #region Instance Properties

        public override T Value
        {
            get => _valuable.Value;
            set
            {
                // Any exception from the wrapped setter is caught here. The caller cannot tell
                // whether the assignment took effect, except through the warning log and
                // ValueChanged.
                try
                {
                    _valuable.Value = value;
                }
                catch (Exception exception)
                {
                    Logger.Warn(exception, $"Getter '{nameof(_valuable.Value)}' throws an exception, see original exception.");
                }
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the value of the valuable has changed.
        /// </summary>
        public override event EventHandler<ValueEventArgs<T>> ValueChanged
        {
            // Handlers are attached directly to the wrapped valuable without counting. Events
            // therefore carry the wrapped valuable as sender.
            add => _valuable.ValueChanged += value;
            remove => _valuable.ValueChanged -= value;
        }

        #endregion
    }
}
