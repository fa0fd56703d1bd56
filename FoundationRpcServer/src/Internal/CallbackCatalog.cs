namespace Foundation.Rpc.Server.Internal
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using Foundation.Annotations;
    using Foundation.Common;

    /// <summary>
    /// Keeps one registration per callback type and hands out resolvers so the channel can build
    /// callbacks by type.
    /// </summary>
    internal sealed class CallbackCatalog : ICallbackCatalog, ICallbackRegistrar
    {
        private readonly ICallbackChannel _callbackChannel;
        private readonly ConcurrentDictionary<Type, CallbackRegistration> _registry;

        /// <summary>
        /// Creates a new instance of <see cref="CallbackCatalog"/>
        /// </summary>
        /// <param name="callbackChannel">The <see cref="ICallbackChannel"/></param>
        public CallbackCatalog([NotNull] ICallbackChannel callbackChannel)
        {
            _registry = new ConcurrentDictionary<Type, CallbackRegistration>();
            Check.NotNull(callbackChannel, nameof(callbackChannel));

            _callbackChannel = callbackChannel;
        }

        /// <summary>
        /// Fires when a callback is registered
        /// </summary>
        public event EventHandler<ValueEventArgs<Type>>? CallbackRegistered;

        /// <summary>
        /// Registers a callback for Dependency injection
        /// </summary>
        /// <param name="resolveAction">The resolve action that the callback channel uses to dispatch callbacks</param>
        /// <returns>An <see cref="ICallbackRegistration"/> that can be used to dispose the callback</returns>
        public ICallbackRegistration Register<T>(Func<T> resolveAction) 
            where T : Callback
        {
            return Register(resolveAction, CallbackRegistrationOptions.None);
        }

        /// <summary>
        /// Registers a callback with <paramref name="options"/>; see <see cref="CallbackRegistrationOptions"/>.
        /// </summary>
        public ICallbackRegistration Register<T>(Func<T> resolveAction, CallbackRegistrationOptions options)
            where T : Callback
        {
            var type = typeof(T);
            CallbackRegistration registration = null;

            // Disposing the registration removes its own entry from the catalog, which frees the
            // type to be registered again and never removes another registration of the type.
            registration = new CallbackRegistration(_callbackChannel, resolveAction, options, () =>
            {
                ((ICollection<KeyValuePair<Type, CallbackRegistration>>)_registry).Remove(new KeyValuePair<Type, CallbackRegistration>(type, registration));
            });

            try
            {
                if ((options & CallbackRegistrationOptions.MultiRegistrationMultiSend) != 0)
                {
                    // The newest registration answers requests for the type; older ones still send.
                    _registry[type] = registration;
                }
                // A second registration of the same type is refused rather than overwriting the
                // first.
                else if (!_registry.TryAdd(type, registration))
                {
                    throw new InvalidOperationException($"Specified callback type: {type} has already been registered.");
                }

                CallbackRegistered?.Invoke(this, ValueEventArgs.Create(type));
            }
            catch
            {
                // Disposing here undoes the add when a subscriber of CallbackRegistered throws, so
                // the type does not stay registered after the caller saw the failure.
                registration.Dispose();
                throw;
            }
            
            return registration;
        }

        /// <summary>
        /// Returns false with a null resolver when the type was never registered or its
        /// registration has been disposed.
        /// </summary>
        public bool TryGetCallbackResolver(Type type, [NotNullWhenAttribute(true)] out Func<Callback>? resolveAction)
        {
            if(_registry.TryGetValue(type, out var registration))
            {
                resolveAction = registration.ResolveAction;
                return true;
            }

            resolveAction = null;
            return false;
        }

        /// <summary>
        /// Represents a callback registration that can be synchronously sent. The instance should be disposed when the callback is no longer needed
        /// </summary>
        private class CallbackRegistration : ICallbackRegistration, IDisposable
        {
            private readonly ICallbackChannel _callbackChannel;
            private readonly Action _disposeAction;
            private readonly object _syncRoot;
            private readonly Func<Callback> _resolveAction;
            private readonly bool _retainLast;
            private Callback? _lastSent;

            public CallbackRegistration(ICallbackChannel callbackChannel, Func<Callback> resolveAction, CallbackRegistrationOptions options, Action disposeAction)
            {
                _syncRoot = new object();

                _callbackChannel = callbackChannel;
                _resolveAction = resolveAction;
                _disposeAction = disposeAction;
                _retainLast = (options & (CallbackRegistrationOptions.RetainLast | CallbackRegistrationOptions.Persistent)) != 0;
            }

            /// <summary>
            /// A retaining registration answers with the callback it last sent, and builds one
            /// only while it has sent none.
            /// </summary>
            public Func<Callback> ResolveAction => _retainLast ? ResolveRetained : _resolveAction;

            public void Dispose() => _disposeAction();

            public void Send()
            {
                // Serialises sends from this registration so one resolve-and-send finishes before
                // the next starts.
                lock (_syncRoot)
                {
                    var callback = _resolveAction();

                    if (_retainLast)
                    {
                        _lastSent = callback;
                    }

                    _callbackChannel.SendCallback(callback);
                }
            }

            private Callback ResolveRetained()
            {
                lock (_syncRoot)
                {
                    return _lastSent ?? _resolveAction();
                }
            }
        }
    }
}
