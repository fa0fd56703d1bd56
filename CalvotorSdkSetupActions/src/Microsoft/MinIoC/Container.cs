using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Microsoft.MinIoC;

/// <summary>
/// A small IoC container: a registration maps a service type to a factory, or to an
/// implementation type whose widest public constructor gets its arguments from the container.
/// A registration creates a new instance on every resolve until AsSingleton is called on it.
/// </summary>
public class Container : Container.IScope
{
    private readonly Dictionary<Type, Func<object>> _registrations = new();
    private readonly List<IDisposable> _ownedInstances = new();
    private readonly object _lock = new();
    private bool _disposed;

    /// <summary>
    /// Resolves services; disposing it releases what it owns.
    /// </summary>
    public interface IScope : IDisposable, IServiceProvider
    {
    }

    /// <summary>
    /// One registration, returned by Register so that its lifetime can be chosen.
    /// </summary>
    public interface IRegisteredType
    {
        /// <summary>
        /// The factory then runs at most once, and the container disposes the instance it made.
        /// </summary>
        void AsSingleton();
    }

    /// <summary>
    /// A later registration of the same type replaces the earlier one.
    /// </summary>
    public IRegisteredType Register(Type @interface, Func<object> factory)
    {
        if (@interface is null)
        {
            throw new ArgumentNullException(nameof(@interface));
        }

        if (factory is null)
        {
            throw new ArgumentNullException(nameof(factory));
        }

        var registration = new RegisteredType(this, factory);
        lock (_lock)
        {
            _registrations[@interface] = registration.Create;
        }

        return registration;
    }

    public IRegisteredType Register(Type @interface, Type implementation)
    {
        if (implementation is null)
        {
            throw new ArgumentNullException(nameof(implementation));
        }

        return Register(@interface, () => CreateInstance(implementation));
    }

    /// <summary>
    /// Returns null for a type that has no registration.
    /// </summary>
    public object GetService(Type serviceType)
    {
        Func<object> factory;
        lock (_lock)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(nameof(Container));
            }

            if (!_registrations.TryGetValue(serviceType, out factory))
            {
                return null;
            }
        }

        return factory();
    }

    /// <summary>
    /// Disposes the singletons the container created, the latest first.
    /// </summary>
    public void Dispose()
    {
        IDisposable[] owned;
        lock (_lock)
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            owned = _ownedInstances.ToArray();
            _ownedInstances.Clear();
        }

        foreach (var instance in owned.Reverse())
        {
            instance.Dispose();
        }
    }

    private object CreateInstance(Type implementation)
    {
        var constructor = implementation
            .GetConstructors(BindingFlags.Instance | BindingFlags.Public)
            .OrderByDescending(c => c.GetParameters().Length)
            .FirstOrDefault()
            ?? throw new InvalidOperationException($"{implementation} has no public constructor.");

        var arguments = constructor.GetParameters()
            .Select(p => GetService(p.ParameterType)
                ?? throw new InvalidOperationException($"No registration for {p.ParameterType}, needed by {implementation}."))
            .ToArray();

        return constructor.Invoke(arguments);
    }

    private sealed class RegisteredType : IRegisteredType
    {
        private readonly Container _container;
        private readonly Func<object> _factory;
        private Lazy<object> _singleton;

        public RegisteredType(Container container, Func<object> factory)
        {
            _container = container;
            _factory = factory;
        }

        public void AsSingleton()
        {
            _singleton = new Lazy<object>(
                () =>
                {
                    var instance = _factory();
                    if (instance is IDisposable disposable)
                    {
                        lock (_container._lock)
                        {
                            _container._ownedInstances.Add(disposable);
                        }
                    }

                    return instance;
                });
        }

        public object Create()
        {
            return _singleton is null ? _factory() : _singleton.Value;
        }
    }
}
