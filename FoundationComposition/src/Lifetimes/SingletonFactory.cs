/*
 * Hands out one shared instance of an interface type T, resolved from the composition node on
 * first request and kept while callers hold life tokens. GetOrCreate works under a lock: it
 * validates the type and the node's registration, creates the instance if none is cached, and
 * returns it with a new token that raises a usage count. Disposing the last outstanding token
 * clears the cached instance and disposes it outside the lock, so the next GetOrCreate resolves a
 * fresh one.
 */
using System;

using Foundation.Annotations;

namespace Foundation.Composition.Lifetimes
{
    public sealed class SingletonFactory<T>
        : ISingletonFactory<T>
        where T : class
    {
        #region Constants

        private static readonly Type DisposableType = typeof(IDisposable);

        #endregion

        #region Fields

        private readonly ICompositionNode _compositionNode;
        /// <summary>
        /// Guards _instance and _usageCount in both GetOrCreate and Token.Dispose.
        /// </summary>
        private readonly object _lock;

        private T _instance;
        /// <summary>
        /// Counts tokens issued and not yet disposed; the instance is dropped when this returns to
        /// zero.
        /// </summary>
        private int _usageCount;
        
        #endregion
        
        #region Construction

        public SingletonFactory([NotNull] ICompositionNode compositionNode)
        {
            Check.NotNull(compositionNode, nameof(compositionNode));

            _lock = new object();
            _compositionNode = compositionNode;
        }

        #endregion

        #region Methods

        #region ISingletonFactory

        public T GetOrCreate(out IDisposable lifeToken)
        {
            lock (_lock)
            {
                if (_instance == null)
                {
                    var instanceType = typeof(T);

                    if (!instanceType.IsInterface)
                        throw new CompositionException($"{instanceType} is not a valid singleton type. Only interfaces are supported.");

                    if (DisposableType.IsAssignableFrom(instanceType))
                        throw new CompositionException($"{instanceType} is not a valid singleton type, because it inherits from {DisposableType}. Use a custom ILifetimeStrategy for transient disposables.");

                    var instanceRegistration = _compositionNode.FindRegistration<T>();

                    // Only an unregistered type or one registered as Transient passes; any other
                    // registered lifetime is rejected.
                    if (instanceRegistration != null && instanceRegistration.Lifetime != CompositionLifetime.Transient)
                        throw new CompositionException($"To create a singleton of type {instanceType}, which is already registered with lifetime {instanceRegistration.Lifetime}, its value must be {CompositionLifetime.Transient}");

                    var instance = _compositionNode.GetInstance<T>();

                    // The interface may not extend IDisposable, but the resolved object must
                    // implement it, because disposing the last token disposes it.
                    if (!(instance is IDisposable))
                        throw new CompositionException($"{instance.GetType()} is not a valid singleton type, because it inherits from {DisposableType}. Use a custom ILifetimeStrategy for transient disposables.");

                    _instance = instance;
                }

                // A token is issued on every call, including when the instance already exists; two
                // calls leave the usage count at 2.
                lifeToken = new Token(this);
                return _instance;
            }
        }

        #endregion
        
        #endregion

        #region Classes

        private class Token
            : IDisposable
        {
            private readonly SingletonFactory<T> _factory;
            private bool _disposed;
            
            public Token(SingletonFactory<T> factory)
            {
                _factory = factory;

                // Runs inside GetOrCreate's lock, so this increment cannot race with a decrement
                // in Dispose.
                _factory._usageCount++;
            }

            #region IDisposable

            public void Dispose()
            {
                IDisposable disposable = null;

                lock (_factory._lock)
                {
                    // Repeat calls on the same token return here, so each token lowers the count
                    // at most once.
                    if (_disposed)
                        return;

                    _disposed = true;

                    if (--_factory._usageCount == 0)
                    {
                        try
                        {
                            disposable = _factory._instance as IDisposable;

                            if (disposable == null)
                                throw new InvalidCastException();
                        }
                        finally
                        {
                            // Cleared even when the cast fails, so the next GetOrCreate creates a
                            // new instance.
                            _factory._instance = null;
                        }
                    }
                }

                // Disposed after the lock is released, so the instance's own Dispose never runs
                // while other callers wait on the lock.
                disposable?.Dispose();
            }

            #endregion
        }

        #endregion
    }
}
